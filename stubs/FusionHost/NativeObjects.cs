// A stand-in for the Fusion host's native object types. Each is an opaque handle: the scripting
// wrapper only holds and passes pointers to them, and Module1 finds the in-memory model object
// behind an address through NativeHeap.

public struct CssObject { private long fHandle; }

public struct CffPPSystem { private long fHandle; }

public struct CcgSSTable { private long fHandle; }

public struct CcgUnitParameter { private long fHandle; }

public struct CcgFileLibrary { private long fHandle; }

public struct CssoLaySect { private long fHandle; }

public struct CssXYZDistObject { private long fHandle; }

public struct CssUserDialog { private long fHandle; }

public struct CssGenDataBlock { private long fHandle; }

public struct CssFontObject { private long fHandle; }

public struct CssFileObject { private long fHandle; }

public struct CssFeedback { private long fHandle; }

public struct CssAttachmentsObj { private long fHandle; }

public struct CfnHtTableEntryCloud { private long fHandle; }

public struct CffSSViewPoint { private long fHandle; }

public struct CffSSPrintAreaSettings { private long fHandle; }

public struct CffSSPostProcessSettings { private long fHandle; }

public struct CffSSPlanNamedViewSettings { private long fHandle; }

public struct CffSSPerspectiveNamedViewSettings { private long fHandle; }

public struct CffSSNamedViewSettings { private long fHandle; }

public struct CffSSNamedViewExportSettings { private long fHandle; }

public struct CffSSNamedViewDimensionSettings { private long fHandle; }

public struct CffSSElevationNamedViewSettings { private long fHandle; }

public struct CffSSAnnotation { private long fHandle; }

public struct CffCustomMenuAction { private long fHandle; }

public struct CffConnectDatabaseSSOb { private long fHandle; }

public struct CffConnectCustomerSSOb { private long fHandle; }

public struct CcgUnitDLTTypeInfo { private long fHandle; }

public struct CcgShader { private long fHandle; }

public struct CcgSeriesManager { private long fHandle; }

public struct CcgSSUnitDLTEntryInfo { private long fHandle; }

public struct CcgSSTextureSpaceInfo { private long fHandle; }

public struct CcgSSSurface { private long fHandle; }

public struct CcgSSPriceTableList { private long fHandle; }

public struct CcgSSPriceTable { private long fHandle; }

public struct CcgSSPointsList { private long fHandle; }

public struct CcgSSParam { private long fHandle; }

public struct CcgSSListOfUnits { private long fHandle; }

public struct CcgSSLightingInfo { private long fHandle; }

public struct CcgSSLLSidePanel { private long fHandle; }

public struct CcgSSLLBlockCategory { private long fHandle; }

public struct CcgSSDLTColourList { private long fHandle; }

public struct CcgSSAutoFeaturesManager { private long fHandle; }

public struct CcgImageManager { private long fHandle; }

public struct CcgFactorGroupTitleManagerMain { private long fHandle; }

public struct CcgFMFTradeRetailFactor { private long fHandle; }

public struct CcgFMFPointsFactor { private long fHandle; }

public struct CcgFMFFactorSet { private long fHandle; }

public struct CcgFMFFactorCollection { private long fHandle; }

public struct CcgFMFFactor { private long fHandle; }

public struct CcgExchangeMarkTitleManagerMain { private long fHandle; }

public struct CcgColourType { private long fHandle; }

public struct CcgBlockGroupTitleManagerMain { private long fHandle; }

public struct CcgAutoplanThemeManager { private long fHandle; }

public struct CcgAutoplanTheme { private long fHandle; }

public struct CcgAutoFeatureUnit { private long fHandle; }

public struct CssSystem { private long fHandle; }

public struct CfnRoomObj { private long fHandle; }

public struct CfnRoom { private long fHandle; }

public struct CffEventCustomAction { private long fHandle; }

public struct CffCustomAction { private long fHandle; }

public struct CcgSSCatalogue { private long fHandle; }

public struct CfnCatRef { private long fHandle; }

public struct CcgSSDLTBlock { private long fHandle; }

public struct CcgSSDLTEntry { private long fHandle; }

public struct CcgSSUnit { private long fHandle; }

public struct CcgSSHeight { private long fHandle; }

public struct CfnObjectDimensions { private long fHandle; }

public struct CcgSSDrawingGroup { private long fHandle; }

public struct CcgSSImage { private long fHandle; }
