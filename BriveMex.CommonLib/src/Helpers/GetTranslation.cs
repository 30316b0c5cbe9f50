/*
 * Defines a fixed set of localizable UI strings as static SingleTranslation values. Each one is
 * built once by GetDefault from a default text in Finnish and a key made of LocationNamespace plus
 * the member's own name. The static initializers run once, in declaration order, the first time
 * the class is used, and every later read of a member returns that same instance. Because each key
 * comes from a member name, renaming a member changes its key, so any external translation entry
 * keyed on the old name no longer matches it. The default text passed alongside the key is
 * unaffected by a rename.
 */
using Tomers.WPF.Localization;

namespace BriveMex.CommonLib.Helpers
{
    public static class GetTranslation
    {
        /// <summary>
        /// Shared prefix of every key built by GetDefault, so changing it re-keys every entry at
        /// once. As a const, its value is copied into any other assembly that reads it at compile
        /// time, so such assemblies see a new value only after they are rebuilt.
        /// </summary>
        public const string LocationNamespace = "Loc.BriveMex.Common.Text";

        /// <summary>
        /// The compiler fills id with the name of the calling member. In the property and field
        /// initializers of this class, that is the property or field name. For example,
        /// RomFileFilter gives the key "Loc.BriveMex.Common.Text.RomFileFilter". A call from inside
        /// a method without an explicit id takes that method's name instead, and passing id
        /// explicitly overrides it.
        /// </summary>
        public static SingleTranslation GetDefault(string defaultText, [System.Runtime.CompilerServices.CallerMemberName] string id = null)
        {
            // The key is the prefix, a dot and the member name, so ProjectNumber yields
            // "Loc.BriveMex.Common.Text.ProjectNumber". If null is passed explicitly as id, string
            // concatenation treats it as empty, and the key ends with a bare trailing dot. The
            // constant "Text" is passed as the second argument for every entry, and the default
            // text goes through unchanged as the third.
            var result = new SingleTranslation(LocationNamespace + "." + id, "Text", defaultText);

            // A new object is created on every call. The properties below each keep exactly one
            // because their initializers run only once, but a method that calls GetDefault
            // repeatedly gets a separate instance each time.
            return result;
        }

        /// <summary>
        /// These three defaults are laid out as file-dialog filters: a label, a '|' separator and a
        /// wildcard pattern. A translation has to keep the bar and the pattern for that layout to
        /// hold, since only the label part is meant to change between languages.
        /// </summary>
        public static SingleTranslation RomFileFilter { get; } = GetDefault("ROM-tiedostot (*.rom) | *.rom");
        public static SingleTranslation IniFileFilter { get; } = GetDefault("INI-tiedostot (*.ini) | *.ini");
        public static SingleTranslation ExeFileFilter { get; } = GetDefault("EXE-tiedostot (.exe) | *.exe");

        /// <summary>
        /// The singular and plural forms are separate members, so they get separate keys and can be
        /// translated independently. They are not derived from one another.
        /// </summary>
        public static SingleTranslation FusionCustomField { get; } = GetDefault("Fusion-lisäkenttä");
        public static SingleTranslation FusionCustomFields { get; } = GetDefault("Fusion-lisäkentät");
        public static SingleTranslation NewFusionCustomField { get; } = GetDefault("Uusi Fusion-lisäkenttä");

        public static SingleTranslation ConfirmDeleteFusionCustomField { get; } = GetDefault("Haluatko varmasti poistaa Fusion-lisäkentän?");

        /// <summary>
        /// Integer, Text, Float and later Boolean follow the same rule as every other member. For
        /// Text, the key becomes "Loc.BriveMex.Common.Text.Text", because the member name happens
        /// to equal the last segment of the prefix.
        /// </summary>
        public static SingleTranslation Integer { get; } = GetDefault("Kokonaisluku");

        public static SingleTranslation Options { get; } = GetDefault("Vaihtoehdot");

        public static SingleTranslation Text { get; } = GetDefault("Merkkijono");

        public static SingleTranslation Float { get; } = GetDefault("Liukuluku");

        public static SingleTranslation Customer { get; } = GetDefault("Asiakas");

        public static SingleTranslation DeliveryBatch { get; } = GetDefault("Toimituserä");

        public static SingleTranslation ProjectNumber { get; } = GetDefault("Projektin numero");

        public static SingleTranslation CopyToAnotherOrder { get; } = GetDefault("Kopioi toiseen tilaukseen");

        public static SingleTranslation ImportRomFile { get; } = GetDefault("Tuo ROM-tiedosto");

        public static SingleTranslation ExportRomFile { get; } = GetDefault("Vie ROM-tiedosto");

        public static SingleTranslation SelectCatLibIni { get; } = GetDefault("Valitse CatLib.ini");

        public static SingleTranslation Change { get; } = GetDefault("Vaihda");

        public static SingleTranslation SelectNewState { get; } = GetDefault("Valitse uusi tila");

        /// <summary>
        /// The default text has two composite-format placeholders: {0} for the text and {1} for the
        /// maximum length. A formatting call must supply at least two arguments, and a translation
        /// must keep both placeholders, or string.Format throws a FormatException.
        /// </summary>
        public static SingleTranslation TextLengthLargerThanFieldMaxLengthFormat { get; } = GetDefault("Tekstin '{0}' pituus on pidempi kuin kentän maksimipituus {1}!");

        /// <summary>
        /// Has the same two-placeholder layout as the text variant above, with {0} for the number
        /// and {1} for the maximum length. It is kept under its own key so the two messages can be
        /// worded differently.
        /// </summary>
        public static SingleTranslation NumberLengthLargerThanFieldMaxLengthFormat { get; } = GetDefault("Numeron '{0}' pituus on pidempi kuin kentän maksimipituus {1}!");

        public static SingleTranslation DatabaseMigrationDone { get; } = GetDefault("Tietokanta on päivitetty uusimpaan versioon");

        public static SingleTranslation DatabaseInitialized { get; } = GetDefault("Tietokanta on luotu!");

        public static SingleTranslation ConfirmDeleteHeader { get; } = GetDefault("Poiston varmistus");

        public static SingleTranslation ConfirmTransfer { get; } = GetDefault("Siirron varmistus");

        public static SingleTranslation FusionIsAlreadyRunning { get; } = GetDefault("Fusionia ei voida avata koska se on jo päällä. Sulje Fusion ja yritä uudestaan.");
        public static SingleTranslation FusionNotFound { get; } = GetDefault("Fusionia ei löydy. Varmista että Fusionin sijainti on oikein asetuksissa.");

        public static SingleTranslation Latest { get; } = GetDefault("Viimeisimmät");

        public static SingleTranslation InvalidLicenseServiceUri { get; } = GetDefault("Tietokannassa on viallinen lisenssipalvelun osoite. Ota yhteyttä ylläpitoon.");

        public static SingleTranslation MachineSpecificSettings { get; } = GetDefault("Konekohtaiset");

        public static SingleTranslation LicenseAuthServiceDescription { get; } = GetDefault("Lisenssien todennuspalvelun sijainti");

        public static SingleTranslation DatabaseVersionDescription { get; } = GetDefault("Tietokannan versio");

        public static SingleTranslation FusionPathDescription { get; } = GetDefault("Fusionin asennuskansio");

        public static SingleTranslation ReportTemplates { get; } = GetDefault("Raporttipohjat");

        public static SingleTranslation Reports { get; } = GetDefault("Raportit");

        public static SingleTranslation ReportTemplateHasBeenDeleted { get; } = GetDefault("Raporttipohja on poistettu");

        public static SingleTranslation ReportSyntaxIsInvalid { get; } = GetDefault("Raportin syntaksi on virheellinen.");

        /// <summary>
        /// Has a single placeholder, {0}, for the file the module was read from. A translation that
        /// drops it still formats without error, but it loses the file name from the message.
        /// </summary>
        public static SingleTranslation UnableToLoadModuleFormat { get; } = GetDefault("Moduulia tiedostosta {0} ei voitu ladata, koska se on vanhalle ohjelman versiolle.");

        public static SingleTranslation ProgramVersionTooOld { get; } = GetDefault("BriveMex on päivitettävä, koska tietokanta ei tue käytettyä BriveMex:n versiota.");

        public static SingleTranslation ChooseApartments { get; } = GetDefault("Valitse asunnot");

        public static SingleTranslation House { get; } = GetDefault("Talo");

        public static SingleTranslation Floor { get; } = GetDefault("Kerros");

        public static SingleTranslation Stair { get; } = GetDefault("Rappu");

        public static SingleTranslation Number { get; } = GetDefault("Numero");

        public static SingleTranslation ChooseDesigns { get; } = GetDefault("Valitse suunnitelmat");

        public static SingleTranslation Name { get; } = GetDefault("Nimi");

        public static SingleTranslation Tags { get; } = GetDefault("Leimat");

        public static SingleTranslation Order { get; } = GetDefault("Tilaus");

        public static SingleTranslation Design { get; } = GetDefault("Suunnitelma");

        public static SingleTranslation Amount { get; } = GetDefault("Määrä");

        public static SingleTranslation Smooth { get; } = GetDefault("Sileä");

        public static SingleTranslation Straight { get; } = GetDefault("Suora");

        public static SingleTranslation Raised { get; } = GetDefault("Korotettu");

        public static SingleTranslation NoHole { get; } = GetDefault("Ei reikää");

        public static SingleTranslation OnLeft { get; } = GetDefault("Vasemmalla");

        public static SingleTranslation OnMiddle { get; } = GetDefault("Keskellä");

        public static SingleTranslation OnRight { get; } = GetDefault("Oikealla");

        public static SingleTranslation UserManager { get; } = GetDefault("Käyttäjienhallinta");

        public static SingleTranslation Create { get; } = GetDefault("Luo");

        public static SingleTranslation Save { get; } = GetDefault("Tallenna");

        public static SingleTranslation NewUser { get; } = GetDefault("Uusi käyttäjä");

        public static SingleTranslation User { get; } = GetDefault("Käyttäjä");

        public static SingleTranslation PricingGroupCondition { get; } = GetDefault("Hinnoitteluryhmän ehto");

        public static SingleTranslation NewPricingGroupCondition { get; } = GetDefault("Uusi hinnoitteluryhmän ehto");

        public static SingleTranslation LoggingIn { get; } = GetDefault("Sisäänkirjautuminen");

        public static SingleTranslation NewCustomField { get; } = GetDefault("Uusi lisäkenttä");

        public static SingleTranslation CustomField { get; } = GetDefault("Lisäkenttä");

        public static SingleTranslation Project { get; } = GetDefault("Kohde");

        public static SingleTranslation CreateExtraFieldIfMissing { get; } = GetDefault("Jos lisäkenttä puuttuu, se on luotava");

        public static SingleTranslation ReportDefaultFolder { get; } = GetDefault("Raporttien oletuskansio");

        public static SingleTranslation PrintingReport { get; } = GetDefault("Tulostetaan raporttia");

        /// <summary>
        /// CreatingReport and GeneratingReport, further below, have nearly the same default text,
        /// differing only by the trailing ellipsis. They are still distinct keys, so each can be
        /// translated on its own.
        /// </summary>
        public static SingleTranslation CreatingReport { get; } = GetDefault("Luodaan raporttia");

        public static SingleTranslation OpenProjectFolder { get; } = GetDefault("Avaa projektikansio");

        public static SingleTranslation CreateDatabaseQuestion { get; } = GetDefault("Tietokanta puuttuu tai siihen ei ole oikeuksia! Haluatko luoda uuden?");

        public static SingleTranslation CreateDatabase { get; } = GetDefault("Tietokannan luonti");

        public static SingleTranslation FusionHasClosedUnexpectedly { get; } = GetDefault("Fusion on sulkeutunut odottamattomasti");

        public static SingleTranslation MultipleDifferentValues { get; } = GetDefault("Useita eri arvoja");

        public static SingleTranslation New { get; } = GetDefault("Uusi");

        /// <summary>
        /// Delete and Remove, further below, share the same default text. Because the key comes
        /// from the member name, they stay two independent entries that a translation may word
        /// differently.
        /// </summary>
        public static SingleTranslation Delete { get; } = GetDefault("Poista");

        public static SingleTranslation Clone { get; } = GetDefault("Kloonaa");

        public static SingleTranslation Select { get; } = GetDefault("Valitse");

        public static SingleTranslation EditDesign { get; } = GetDefault("Muokkaa suunnitelmaa");

        public static SingleTranslation EditSelections { get; } = GetDefault("Muuta valintoja");

        public static SingleTranslation Remove { get; } = GetDefault("Poista");

        public static SingleTranslation Designs { get; } = GetDefault("Suunnitelmat");

        public static SingleTranslation Content { get; } = GetDefault("Sisältö");

        public static SingleTranslation Apartments { get; } = GetDefault("Asunnot");

        public static SingleTranslation DeliveryBatchControl { get; } = GetDefault("Toimituserien hallinta");

        public static SingleTranslation State { get; } = GetDefault("Tila");

        public static SingleTranslation BatchesCreation { get; } = GetDefault("Erien luonti");

        public static SingleTranslation Add { get; } = GetDefault("Lisää");

        public static SingleTranslation History { get; } = GetDefault("Historia");

        public static SingleTranslation Edit { get; } = GetDefault("Muokkaa");

        public static SingleTranslation AddCatalogue { get; } = GetDefault("Lisää luettelo...");

        public static SingleTranslation Catalogues { get; } = GetDefault("Luettelot");

        public static SingleTranslation NumberSeries { get; } = GetDefault("Numerosarjat");

        public static SingleTranslation Variables { get; } = GetDefault("Muuttujat");

        public static SingleTranslation PricingGroupConditions { get; } = GetDefault("Hinnoitteluryhmien ehdot");

        public static SingleTranslation CustomFields { get; } = GetDefault("Lisäkentät");

        public static SingleTranslation PricingGroups { get; } = GetDefault("Hinnoitteluryhmät");

        public static SingleTranslation AddMainGroup { get; } = GetDefault("Lisää pääryhmä");

        public static SingleTranslation EditMainGroup { get; } = GetDefault("Muokkaa pääryhmää");

        public static SingleTranslation DeleteMainGroup { get; } = GetDefault("Poista pääryhmä");

        public static SingleTranslation PricingGroupOrdering { get; } = GetDefault("Hinnoitteluryhmien järjestäminen");

        public static SingleTranslation NewPricingGroup { get; } = GetDefault("Uusi hinnoitteluryhmä");

        public static SingleTranslation NewMainGroup { get; } = GetDefault("Uusi pääryhmä");

        public static SingleTranslation ChangeNumber { get; } = GetDefault("Vaihda numeroa");

        public static SingleTranslation Selections { get; } = GetDefault("Valikoimat");

        public static SingleTranslation CopyToNextStage { get; } = GetDefault("Kopioi seuraavaan vaiheeseen");

        public static SingleTranslation Orders { get; } = GetDefault("Tilaukset");

        public static SingleTranslation Stage { get; } = GetDefault("Vaihe");

        public static SingleTranslation ChangeState { get; } = GetDefault("Vaihda tila");

        public static SingleTranslation Styles { get; } = GetDefault("Mallit");

        public static SingleTranslation Apartment { get; } = GetDefault("Asunto");

        public static SingleTranslation DeliveryBatches { get; } = GetDefault("Toimituserät");

        public static SingleTranslation AddApartments { get; } = GetDefault("Lisää asuntoja");

        public static SingleTranslation DesignHasAlreadyBeenDeleted { get; } = GetDefault("Tilaus on jo poistettu kannasta!");

        /// <summary>
        /// The escaped quotes put literal double quotes around {0} in the resulting text. Only one
        /// formatting argument is expected here.
        /// </summary>
        public static SingleTranslation UserIsAlreadyEditingDesignFormat { get; } = GetDefault("Käyttäjä \"{0}\" muokkaa jo kyseistä suunnitelmaa.");

        public static SingleTranslation SimultaneousUsageError { get; } = GetDefault("Samanaikaisen käytön virhe");

        public static SingleTranslation Boolean { get; } = GetDefault("Totuusarvo");

        public static SingleTranslation ConfirmModify { get; } = GetDefault("Haluatko varmasti muuttaa arvoa?");

        public static SingleTranslation ConfirmModifyHeader { get; } = GetDefault("Muutoksen varmistus");

        public static SingleTranslation CustomFieldDuplicateKeysNotAllowed { get; } = GetDefault("Tietyn kohteen lisäkentän avaimen tulee olla yksilöllinen!");

        public static SingleTranslation Deliveries { get; } = GetDefault("Toimitukset");

        public static SingleTranslation Offers { get; } = GetDefault("Tarjoukset");

        public static SingleTranslation PreOffers { get; } = GetDefault("Ennakkotarjoukset");

        public static SingleTranslation NumberOrIdentifier { get; } = GetDefault("Numero/Tunniste");

        public static SingleTranslation OfferOrOrder { get; } = GetDefault("Tarjous/Tilaus");

        public static SingleTranslation LoadingCatalogue { get; } = GetDefault("Ladataan luetteloa...");

        public static SingleTranslation LoadingCatalogues { get; } = GetDefault("Ladataan luetteloita...");

        public static SingleTranslation CataloguesLoaded { get; } = GetDefault("Luetteloita ladattu");

        public static SingleTranslation OpeningCatalogueFile { get; } = GetDefault("Avataan luetteloa...");

        public static SingleTranslation ReadingCatalogueData { get; } = GetDefault("Luetaan luettelon tietoja...");

        public static SingleTranslation ReadingBaseCatalogue { get; } = GetDefault("Luetaan perusluetteloa...");

        public static SingleTranslation ReadingColorData { get; } = GetDefault("Luetaan värejä...");

        public static SingleTranslation ReadingDependencies { get; } = GetDefault("Luetaan riippuvuuksia...");

        public static SingleTranslation ReadingSelectionTypes { get; } = GetDefault("Luetaan valintatyyppejä...");

        public static SingleTranslation ReadingUnitTypes { get; } = GetDefault("Luetaan kalustetyyppejä...");

        public static SingleTranslation SavingCatalogueData { get; } = GetDefault("Tallennetaan luettelon tietoja...");

        /// <summary>
        /// Expects two arguments in order: {0} is the version found and {1} is the version
        /// required. A translation may reorder the words, but it must keep each index tied to its
        /// meaning.
        /// </summary>
        public static SingleTranslation FusionVersionMismatchExceptionFormat { get; } = GetDefault("Fusionin versio on {0}, mutta vaadittava versio on {1}!");

        public static SingleTranslation ReadingBriveMexData { get; } = GetDefault("Luetaan BriveMex:n dataa...");

        public static SingleTranslation FusionSalesServiceNoSupportForMultipleCustomers { get; } = GetDefault("Fusion Sales service ei tue useaa asiakasta per toimituserä. Jaa toimituserä per asiakas.");

        public static SingleTranslation TransferingDeliveryBatch { get; } = GetDefault("Siirretään toimituserää...");

        public static SingleTranslation UserCompanies { get; } = GetDefault("Käyttäjäyritykset");

        public static SingleTranslation ConfirmDeleteUserCompany { get; } = GetDefault("Haluatko varmasti poistaa käyttäjäyrityksen?");

        public static SingleTranslation Customers { get; } = GetDefault("Asiakkaat");

        public static SingleTranslation ConfirmUserRightsHeader { get; } = GetDefault("Käyttöoikeudet eivät riitä");

        public static SingleTranslation ConfirmUserRights { get; } = GetDefault("Windows käyttöoikeutesi eivät riitä kyseiseen toimintoon. Haluatko uudelleenkäynnistää ohjelman järjestelmänvalvojana?");

        public static SingleTranslation PricingColumns { get; } = GetDefault("Hinnoittelun sarakkeet");

        public static SingleTranslation General { get; } = GetDefault("Yleiset");

        public static SingleTranslation Fusion { get; } = GetDefault("Fusion");

        public static SingleTranslation Pricing { get; } = GetDefault("Hinnoittelu");

        public static SingleTranslation PriceListPrice { get; } = GetDefault("Hinnastohinta");

        public static SingleTranslation PurchaseDiscountPercent { get; } = GetDefault("Ostoalennus (%)");

        public static SingleTranslation Price { get; } = GetDefault("Hinta");

        /// <summary>
        /// GrossProfitPercent and GrossProfit are separate entries whose defaults differ only in
        /// the unit shown in parentheses. The unit is part of the translatable text, not something
        /// added by code here.
        /// </summary>
        public static SingleTranslation GrossProfitPercent { get; } = GetDefault("Kate (%)");

        public static SingleTranslation GrossProfit { get; } = GetDefault("Kate (€)");

        public static SingleTranslation SellPrice { get; } = GetDefault("Myyntihinta");

        public static SingleTranslation Multiplier { get; } = GetDefault("Kerroin");

        public static SingleTranslation SaleDiscountPercent { get; } = GetDefault("Alennus (%)");

        public static SingleTranslation SaleGrossProfitPercent { get; } = GetDefault("Toteutuva kate (%)");

        public static SingleTranslation SuggestedPrice { get; } = GetDefault("Suositushinta");

        public static SingleTranslation SaleGrossProfitMoney { get; } = GetDefault("Toteutuva kate (€)");

        public static SingleTranslation ReadingIcons { get; } = GetDefault("Luetaan ikoneja...");

        public static SingleTranslation GeneratingReport { get; } = GetDefault("Luodaan raporttia...");

        /// <summary>
        /// This is the only entry with three placeholders: {0} and {1} bound a supported range, and
        /// {2} is the version actually found. The call that formats it therefore needs at least
        /// three arguments.
        /// </summary>
        public static SingleTranslation FusionSalesServiceInvalidVersionFormat { get; } = GetDefault("BriveMex tukee FusionSalesServicen versiota {0} - {1}, mutta versio on {2}");
        public static SingleTranslation ReferenceId { get; } = GetDefault("Viitenumero");

        public static SingleTranslation WriteNewConnectionString { get; } = GetDefault("Kirjoita uusi tietokannan yhteysosoite:");

        public static SingleTranslation DatabaseNotFound { get; } = GetDefault("Tietokantaa ei löytynyt tai siihen ei saada yhteyttä!");

        public static SingleTranslation DatabaseNotFoundTitle { get; } = GetDefault("Tietokantaa ei löytynyt");
        public static SingleTranslation Default { get; } = GetDefault("Oletus");

        public static SingleTranslation SelectDatabase { get; } = GetDefault("Valitse tietokanta");

        public static SingleTranslation False { get; } = GetDefault("Epätosi");

        public static SingleTranslation True { get; } = GetDefault("Tosi");

        /// <summary>
        /// Expects two arguments: {0} is the design name and {1} is the user currently editing it.
        /// Both are wrapped in literal quotes through escaping.
        /// </summary>
        public static SingleTranslation HasBackupDesignLockedFormat { get; } = GetDefault("Sinulla on varmuuskopio suunnitelmasta \"{0}\", mutta se on muokkauksessa käyttäjällä \"{1}\"!");

        public static SingleTranslation DesignBackup { get; } = GetDefault("Suunnitelman varmuuskopio");

        /// <summary>
        /// This entry and WantToDeleteBackupFormat below each take one argument, {0}, which appears
        /// in quotes in the message. The key's Format suffix is simply part of the member name and
        /// has no special meaning to GetDefault.
        /// </summary>
        public static SingleTranslation DesignBackupFormat { get; } = GetDefault("Suunnitelman \"{0}\" tallennuksessa on tapahtunut aikaisemmin virhe. Haluatko palauttaa suunnitelman?");

        public static SingleTranslation WantToDeleteBackupFormat { get; } = GetDefault("Haluatko poistaa suunnitelman \"{0}\" varmuuskopion?");

        public static SingleTranslation ImportingRomFile { get; } = GetDefault("Tuodaan ROM-tiedostoa");

        public static SingleTranslation ImportingRomFiles { get; } = GetDefault("Tuodaan ROM-tiedostoja");

        public static SingleTranslation RomFilesImported { get; } = GetDefault("ROM-tiedostoja tuotu");

        public static SingleTranslation UpdateOfRomFiles { get; } = GetDefault("ROM-tiedostojen päivitys");

        public static SingleTranslation ReadingRomFilesData { get; } = GetDefault("Luetaan ROM-tiedostojen dataa");

        public static SingleTranslation OpeningFusion { get; } = GetDefault("Avataan Fusionia...");

        public static SingleTranslation DeliveryToOwnStorage { get; } = GetDefault("Toimitus omaan varastoon");

        public static SingleTranslation IgnoreUnitsByNameRegex { get; } = GetDefault("Ohita nimikkeet nimen perusteella (regex)");

        public static SingleTranslation IgnoreUnitsByOrderCodeRegex { get; } = GetDefault("Ohita nimikkeet tilauskoodin perusteella (regex)");

        public static SingleTranslation IgnoreUnitsByDescriptionRegex { get; } = GetDefault("Ohita nimikkeet kuvauksen perusteella (regex)");

        public static SingleTranslation SupplierSpecificSettings { get; } = GetDefault("Toimittajat");

        public static SingleTranslation Supplier { get; } = GetDefault("Toimittaja");

        public static SingleTranslation NewSupplier { get; } = GetDefault("Uusi toimittaja");

        public static SingleTranslation FusionSalesServiceNoSupplier { get; } = GetDefault("Yhtäkään toimittajaa ei ole asetettu oletustoimittajaksi.");

        public static SingleTranslation ImportUnitsWithoutPrice { get; } = GetDefault("Tuo tuotteet ilman hintaa");

        public static SingleTranslation DontImport { get; } = GetDefault("Älä tuo");

        public static SingleTranslation Ask { get; } = GetDefault("Kysy");

        /// <summary>
        /// The key is "…Always" even though the default text reads differently. Keys follow only
        /// the member name, never the text, so name and text need not match.
        /// </summary>
        public static SingleTranslation Always { get; } = GetDefault("Tuo aina");

        public static SingleTranslation Question { get; } = GetDefault("Kysymys");

        /// <summary>
        /// Expects two arguments: {0} is placed in single quotes and {1} in parentheses. Both
        /// placeholders need to survive in any translation, or formatting with two arguments will
        /// not show both values.
        /// </summary>
        public static SingleTranslation AskIfToIgnoreUnitWithoutPriceFormat { get; } = GetDefault("Tuotteen '{0}' ({1}) hinta on nolla. Haluatko ohittaa tuotteen ja kaikki sen sisältämät linkkituotteet?");

        /// <summary>
        /// The default is a short unit abbreviation with no placeholder, so callers supply the
        /// quantity next to it themselves.
        /// </summary>
        public static SingleTranslation AmountUnitAbbr { get; } = GetDefault("kpl");
        /// <summary>
        /// Has one placeholder, {0}, which is followed by a unit symbol that is part of the default
        /// text itself. The caller passes only the number.
        /// </summary>
        public static SingleTranslation ContainerSizeExceededFormat { get; } = GetDefault("Kontin koko {0} m² on ylitetty!");

        public static SingleTranslation DatabaseConnectionFailed { get; } = GetDefault("Tietokantayhteys epäonnistui");

        public static SingleTranslation Transfer { get; } = GetDefault("Siirrä");
        public static SingleTranslation ToFuturaPlan { get; } = GetDefault("FuturaPlaniin");
        public static SingleTranslation ToFusionSalesService{ get; } = GetDefault("Fusion Sales serviceen");

        public static SingleTranslation TransferPreOrder { get; } = GetDefault("Siirrä ennakkotilaus");

        public static SingleTranslation Production { get; } = GetDefault("Tuotanto");

        public static SingleTranslation Unknown { get; } = GetDefault("Tuntematon");

        public static SingleTranslation Sent { get; } = GetDefault("Lähetetty");

        public static SingleTranslation CalculationError { get; } = GetDefault("Virhe laskennassa");

        public static SingleTranslation HandlingError { get; } = GetDefault("Käsittelyvirhe");

        public static SingleTranslation Queued { get; } = GetDefault("Jonossa");

        public static SingleTranslation Processing { get; } = GetDefault("Prosessoidaan");

        public static SingleTranslation InvalidFuturaPlanUser { get; } = GetDefault("Virheellinen FuturaPlan käyttäjä.");

        public static SingleTranslation TransactionAlreadyExistsInFuturaPlan { get; } = GetDefault("Tilaus on jo FuturaPlanissa.");

        public static SingleTranslation Yes { get; } = GetDefault("Kyllä");

        public static SingleTranslation No { get; } = GetDefault("Ei");

        /// <summary>
        /// This member and the five below are typed as TranslationObject while GetDefault returns
        /// SingleTranslation. This compiles only because the returned value is assignable to
        /// TranslationObject, and callers reading these members see only TranslationObject's
        /// surface.
        /// </summary>
        public static TranslationObject ShowBatchContent { get; } = GetDefault("Näytä erän sisältö");

        /// <summary>
        /// This entry and the next each take one argument, {0}, which names the design in the
        /// message.
        /// </summary>
        public static TranslationObject CatalogueIsNull { get; } = GetDefault("Suunnitelmassa {0} katalogia ei ole.");

        public static TranslationObject OlderCatalogInDesign { get; } = GetDefault("Suunnitelmassa {0} vanha katalogi käytössä.");

        public static TranslationObject GetDesignPreviewImages { get; } = GetDefault("Hae suunnitelmien esikatselukuvat");

        public static TranslationObject ShortRefreshTime { get; } = GetDefault("Toimituserien hakemisen virkistystaajuus, mitä käytetään tiloissa, mitä tarvitsee päivittää usein");

        public static TranslationObject LongRefreshTime { get; } = GetDefault("Toimituserien hakemisen virkistystaajuus, mitä käytetään tiloissa, mitä ei tarvi päivittää usein");

        /// <summary>
        /// This is a public static field rather than a get-only property. Its initializer still
        /// runs once with the rest of the static initializers, and its key ends in
        /// "GetDeliveryBatchesState".
        /// </summary>
        public static SingleTranslation GetDeliveryBatchesState = GetDefault("Hae toimituserien tila");
    }
}
