/*
 * Hosts a web-based worktop designer in a maximized WinForms window and turns the product the page
 * picks into a parametric cabinet object in the current room. The constructor finds the catalog
 * and reads back the plan or order code of an already placed worktop among the selected objects,
 * so the page can open that worktop for editing. It then loads the designer URL. The page calls
 * UtilizeCodeAndPrice through the scripting bridge with a product code, a price, a plan code and
 * extra product codes. That method parses the code with AldavexParser, deletes the worktop being
 * replaced, adds the new object with its dimension and slot/hole parameter replacements, places
 * it, links the extras, prices it and closes the form; the description it writes is the same text
 * the constructor parses when that object is selected again.
 */
using Fusion.Scripting;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FusionExtensions.FusionWebIntegration
{
  /// <summary>
  /// ComVisible is needed because the form itself is assigned as the browser's ObjectForScripting;
  /// WebBrowser rejects an object that is not COM-visible there. With it set, the page's script can
  /// reach the public members, such as UtilizeCodeAndPrice, through window.external.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(true)]
  public class AldavexWebDesigner : Form
  {
    #region Fields

    public double Price;
    public string ProductCode;
    /// <summary>
    /// Text searched for in lowercased height table entry names; the first entry that contains it
    /// supplies the install height.
    /// </summary>
    private const string _highLowerCabinet = "korkea alakaappi";
    /// <summary>
    /// Z used for a new, non-edited worktop. It is readonly but is overwritten in the constructor
    /// when a matching height table entry exists; otherwise 870 stays.
    /// </summary>
    private readonly double _installHeight = 870;
    /// <summary>
    /// Catalog unique id tried first in both catalog lookups; the name search runs only when no
    /// catalog has this id.
    /// </summary>
    private const int _aldavexUID = 1325485444;
    /// <summary>
    /// Lowercase fragment matched against lowercased catalog names, so a catalog name in any letter
    /// case matches.
    /// </summary>
    private readonly string _aldavexIdString = "aldavex";
    private IContainer components = null;
    /// <summary>
    /// The only child control: InitializeComponent creates it and sets its Url, and the constructor
    /// makes this form its scripting object.
    /// </summary>
    private WebBrowser webBrowser1;

    #endregion Fields

    #region Constructors

    public AldavexWebDesigner(Room room)
    {
      this.CurRoom = room;
      ReadOnlyCollection<CatRef> catRefs = CurRoom.GetCatRefs();
      CatRef curCatRef = null;
      // First pass: an exact unique id match. The same two-pass search is repeated in
      // UtilizeCodeAndPrice, so a change to the matching rules has to be made in both places.
      foreach (CatRef catRef in catRefs)
      {
        if (catRef.CatUniqueId == _aldavexUID)
        {
          curCatRef = catRef;
          break;
        }
      }
      // Second pass runs only when the id search found nothing; the first catalog whose name
      // contains the fragment is used.
      if (curCatRef == null)
      {
        foreach (CatRef catRef in catRefs)
        {
          if (catRef.CatName.ToLower().Contains(_aldavexIdString))
          {
            curCatRef = catRef;
            break;
          }
        }
      }
      // With no catalog the constructor returns before InitializeComponent, so webBrowser1 is
      // never created and the browser settings below are never reached.
      if (curCatRef == null)
      {
        MessageBox.Show("Virhe: Yhtään Aldavex-luetteloa ei ole käytössäsi.");
        this.Close();
        return;
      }
      ProductCode = "";
      // Stays empty when nothing is selected or no selected object parses as a Seitsikko code;
      // InitializeComponent then opens the designer URL without a code.
      string oldProductCode = "";
      ReadOnlyCollection<RoomObj> selectedObjects = CurRoom.GetSelectedObjects();
      // With several selected objects each one is parsed and each hit overwrites oldProductCode,
      // so the last parsable object in selection order wins.
      if (selectedObjects.Count > 1)
      {
        foreach (RoomObj roomObject in selectedObjects)
        {
          AldavexParser.GetAldavexInfoText(TableType.Seitsikko, roomObject.OrderCode, out AldavexInfo aldavexInfo);
          if (aldavexInfo != null)
          {
            // A description shaped like "PLAN1234, A-Seven parametreilla" has its first ", " at
            // index 8, so "PLAN1234" is sent to the page. The commaIndex > 4 test also rejects a
            // missing comma (-1) and a comma directly after "PLAN". Any other description falls
            // back to the raw order code.
            int commaIndex = roomObject.Description.IndexOf(", ");
            if (roomObject.Description.StartsWith("PLAN") && commaIndex > 4)
            {
              oldProductCode = roomObject.Description.Substring(0, commaIndex);
            }
            else
            {
              oldProductCode = roomObject.OrderCode;
            }
          }
        }
      }
      else if (selectedObjects.Count == 1)
      {
        AldavexParser.GetAldavexInfoText(TableType.Seitsikko, selectedObjects[0].OrderCode, out AldavexInfo aldavexInfo);
        if (aldavexInfo != null)
        {
          // Same rule as in the multi-selection branch: a "PLAN" prefix ending at a later ", " is
          // preferred over the order code.
          int commaIndex = selectedObjects[0].Description.IndexOf(", ");
          if (selectedObjects[0].Description.StartsWith("PLAN") && commaIndex > 4)
          {
            oldProductCode = selectedObjects[0].Description.Substring(0, commaIndex);
          }
          else
          {
            oldProductCode = selectedObjects[0].OrderCode;
          }
        }
      }
      // Must run before the lines below, because this call creates webBrowser1 and they
      // dereference it.
      this.InitializeComponent(oldProductCode);
      ShowIcon = false;
      webBrowser1.ScriptErrorsSuppressed = true;
      // Exposes this form's public members to the page's script; this relies on the ComVisible
      // attribute on the class.
      webBrowser1.ObjectForScripting = this;
      // Install height comes from the main catalog's height table, read for the default block's
      // series. The loop stops at the first entry whose name contains the search text.
      ReadOnlyCollection<Height> heights = this.CurRoom.GetMainCatRef().GetHeightTable();
      DLTBlock block = this.CurRoom.GetDefaultDLTBlock();
      foreach (var item in heights)
      {
        if (item.EntryName.ToLower().Contains(_highLowerCabinet))
        {
          Distance value = item.GetEntryHeight(block.SeriesID);
          this._installHeight = value.Value;
          break;
        }
      }
    }

    #endregion Constructors

    #region Properties

    public Room CurRoom { get; set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Writes four consecutive parameter ids, firstId through firstId + 3, in argument order. For
    /// holes the callers pass x start, y start, x end, y end. For the stove slot they pass left
    /// edge, right edge and two depth values.
    /// </summary>
    private static void AddParameterReplacements(RoomObj curRoomObj, int firstId, double dist1, double dist2, double dist3, double dist4)
    {
      curRoomObj.AddParameterReplacement(firstId, new Distance(dist1));
      curRoomObj.AddParameterReplacement(firstId + 1, new Distance(dist2));
      curRoomObj.AddParameterReplacement(firstId + 2, new Distance(dist3));
      curRoomObj.AddParameterReplacement(firstId + 3, new Distance(dist4));
    }

    /// <summary>
    /// Public so page script can call it through ObjectForScripting. Steps: the price is parsed
    /// first, the catalog is looked up again, and the product code is parsed. The selected worktop
    /// being replaced is then deleted before the new object is added, so its position can be
    /// reused. Parameters are written, the object is placed and linked to its extras, priced,
    /// resolved, and the form closes.
    /// </summary>
    public void UtilizeCodeAndPrice(string productCode, string priceStr, string planCode, string extrasStr)
    {
      double price = GetPrice(ref priceStr);
      ReadOnlyCollection<CatRef> catRefs = CurRoom.GetCatRefs();
      CatRef curCatRef = null;
      foreach (CatRef catRef in catRefs)
      {
        if (catRef.CatUniqueId == _aldavexUID)
        {
          curCatRef = catRef;
          break;
        }
      }
      if (curCatRef == null)
      {
        foreach (CatRef catRef in catRefs)
        {
          if (catRef.CatName.ToLower().Contains(_aldavexIdString))
          {
            curCatRef = catRef;
            break;
          }
        }
      }
      if (curCatRef == null)
      {
        MessageBox.Show("Virhe: Yhtään Aldavex-luetteloa ei ole käytössäsi.");
        this.Close();
        return;
      }
      curCatRef.GetCat();
      AldavexParser.GetAldavexInfoText(TableType.Seitsikko, productCode, out AldavexInfo aldavexInfo);
      // Added to every hole x coordinate written below. It stays 0 except for a heightened edge,
      // which gives 27 on A-Seven and 25 on either F-Seven.
      int squeezeOvershoot = 0;
      RoomObj curRoomObj = null;
      bool isEdited = false;
      Distance oldX = new Distance(0);
      Distance oldY = new Distance(0);
      Distance oldZ = new Distance(0);
      double oldOrientationX = 0;
      double oldOrientationY = 0;
      double oldOrientationZ = 0;
      // A null parse result reaches the else branch, which shows a message and closes the form. A
      // result of another table type adds nothing, so curRoomObj stays null, the placement block
      // is skipped and the form stays open.
      if (aldavexInfo != null)
      {
        if (aldavexInfo.Type == TableType.Seitsikko)
        {
          int dbCode = 0;
          // dbCode is only passed on as the last argument of AddNonStandard. Example: a heightened
          // A-Seven gives 2002 + 1000 = 3002 with overshoot 27. A heightened Steeltop keeps 2001
          // because it is excluded from the +1000 step, and it leaves squeezeOvershoot at its
          // initial 0. A sink type outside these cases leaves dbCode at 0.
          switch (aldavexInfo.SelectedSink.Type)
          {
            case SinkType.ASeven:
              dbCode = 2002;
              squeezeOvershoot = aldavexInfo.EdgeProfile == EdgeProfiles.Heightened ? 27 : 0;
              break;

            case SinkType.CSevenL:
              dbCode = 2003;
              squeezeOvershoot = 0;
              break;

            case SinkType.CSevenR:
              dbCode = 2013;
              squeezeOvershoot = 0;
              break;

            case SinkType.ESevenL:
              dbCode = 2004;
              squeezeOvershoot = 0;
              break;

            case SinkType.ESevenR:
              dbCode = 2014;
              squeezeOvershoot = 0;
              break;

            case SinkType.FSevenL:
              dbCode = 2015;
              squeezeOvershoot = aldavexInfo.EdgeProfile == EdgeProfiles.Heightened ? 25 : 0;
              break;

            case SinkType.FSevenR:
              dbCode = 2005;
              squeezeOvershoot = aldavexInfo.EdgeProfile == EdgeProfiles.Heightened ? 25 : 0;
              break;

            case SinkType.LSeven:
              dbCode = 2006;
              squeezeOvershoot = 0;
              break;

            case SinkType.NSeven:
              dbCode = 2007;
              squeezeOvershoot = 0;
              break;

            case SinkType.KSeven:
              dbCode = 2008;
              squeezeOvershoot = 0;
              break;

            case SinkType.MSeven:
              dbCode = 2009;
              squeezeOvershoot = 0;
              break;

            case SinkType.Steeltop:
              dbCode = 2001;
              break;
          }
          if (aldavexInfo.EdgeProfile == EdgeProfiles.Heightened && aldavexInfo.SelectedSink.Type != SinkType.Steeltop)
          {
            dbCode += 1000;
          }

          // Deletes the selected worktop(s) and captures position and orientation before the new
          // object exists; isEdited later tells the placement step whether to reuse them instead
          // of the cursor.
          GetSelectedObjects(TableType.Seitsikko, out isEdited, ref oldX, ref oldY, ref oldZ, ref oldOrientationX, ref oldOrientationY, ref oldOrientationZ);
          // The returned index is used to fetch the object. A null object skips all parameter
          // writing and the placement block.
          int index = CurRoom.AddNonStandard(curCatRef.LocalCatId, "Aldavex Seitsikko", productCode, EObjectClass.eOT_Cabinet, 100, dbCode);
          curRoomObj = CurRoom.GetObjectByRef(index);
          if (curRoomObj != null)
          {
            ObjectDimensions dim = new ObjectDimensions();
            dim.SetGraphic(new Distance(aldavexInfo.Length), new Distance(aldavexInfo.Width), new Distance(aldavexInfo.Height));
            curRoomObj.SetDimensions(dim);
            // Parameter 10011 receives the sink's Left offset, with no squeezeOvershoot added.
            curRoomObj.AddParameterReplacement(10011, new Distance(aldavexInfo.SelectedSink.Left));

            // Stove slot and holes
            if (aldavexInfo.SelectedStoveSlot != null)
            {
              // Example: with worktop Width 600 and a slot with Left 100, Length 560, Front 50 and
              // Width 490, the values are 100, 660, 60 and 550. The last two re-measure the slot's
              // depth edges from the opposite side. Without a slot all four are written as 0
              // (truelyNull true), unlike cleared holes, which get 0.01 in their last two slots.
              AddParameterReplacements(curRoomObj, 10050,
                aldavexInfo.SelectedStoveSlot.Left,
                aldavexInfo.SelectedStoveSlot.Left + aldavexInfo.SelectedStoveSlot.Length,
                aldavexInfo.Width - (aldavexInfo.SelectedStoveSlot.Front + aldavexInfo.SelectedStoveSlot.Width),
                aldavexInfo.Width - aldavexInfo.SelectedStoveSlot.Front);
            }
            else
            {
              NullifyParameterReplacements(curRoomObj, 10050, true);
            }
            // A NoHole choice is cleared here for every sink type, including Steeltop and the
            // types whose case below writes nothing for that hole. The switch below can still
            // overwrite these values.
            if (aldavexInfo.MixerHole == HolePosition.NoHole)
            {
              NullifyParameterReplacements(curRoomObj, 10060, false);
            }
            if (aldavexInfo.ExtraHole == HolePosition.NoHole)
            {
              NullifyParameterReplacements(curRoomObj, 10070, false);
              NullifyParameterReplacements(curRoomObj, 10080, false);
            }

            // The plan code is followed by ", " only when it is non-empty, so a missing plan code
            // leaves just the model text. This "plan, text" shape is what the constructor reads
            // back.
            string bottomDesc = planCode;
            if (!string.IsNullOrEmpty(bottomDesc))
            {
              bottomDesc += ", ";
            }
            switch (aldavexInfo.SelectedSink.Type)
            {
              case SinkType.ASeven:
                curRoomObj.SetDescription(bottomDesc + "A-Seven parametreilla");
                break;
              case SinkType.CSevenL:
                curRoomObj.SetDescription(bottomDesc + "C-Seven (ylivuoto oikealla) parametreilla");
                break;
              case SinkType.CSevenR:
                curRoomObj.SetDescription(bottomDesc + "C-Seven (ylivuoto vasemmalla) parametreilla");
                break;
              case SinkType.ESevenL:
                curRoomObj.SetDescription(bottomDesc + "E-Seven (ylivuoto oikealla) parametreilla");
                break;
              case SinkType.ESevenR:
                curRoomObj.SetDescription(bottomDesc + "E-Seven (ylivuoto vasemmalla) parametreilla");
                break;
              case SinkType.FSevenL:
                curRoomObj.SetDescription(bottomDesc + "F-Seven (pieni allas vasemmalla) parametreilla");
                break;
              case SinkType.FSevenR:
                curRoomObj.SetDescription(bottomDesc + "F-Seven (pieni allas oikealla) parametreilla");
                break;
              case SinkType.LSeven:
                curRoomObj.SetDescription(bottomDesc + "L-Seven parametreilla");
                break;
              case SinkType.NSeven:
                curRoomObj.SetDescription(bottomDesc + "N-Seven parametreilla");
                break;
              case SinkType.KSeven:
                curRoomObj.SetDescription(bottomDesc + "K-Seven parametreilla");
                break;
              case SinkType.MSeven:
                curRoomObj.SetDescription(bottomDesc + "M-Seven parametreilla");
                break;
              case SinkType.Steeltop:
                curRoomObj.SetDescription(bottomDesc + "H-Seven terästaso ilman allasta parametreilla");
                break;
            }
            // Hole rules shared by most cases: each hole is 30 wide and the usual y span is
            // 55..85. Middle centres on the sink: Left 300 and Length 400 give 485..515. Left
            // starts 10 in, at 310..340. Right is Left + Length - 40, giving 660..690, which ends
            // 10 inside the sink's right end. Every x also gets squeezeOvershoot.
            switch (aldavexInfo.SelectedSink.Type)
            {
              case SinkType.ASeven:
                // A-Seven takes only a middle mixer, placed lower at y 70..100; any other mixer
                // position is zeroed. Extra holes handle Left, Right and Both only, so a middle
                // extra hole writes nothing here.
                if (aldavexInfo.MixerHole == HolePosition.Middle)
                {
                  AddParameterReplacements(curRoomObj, 10060,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length / 2 - 15 + squeezeOvershoot,
                    70,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length / 2 + 15 + squeezeOvershoot,
                    100);
                }
                else
                {
                  NullifyParameterReplacements(curRoomObj, 10060, false);
                }

                if (aldavexInfo.ExtraHole == HolePosition.Left)
                {
                  AddParameterReplacements(curRoomObj, 10070,
                    aldavexInfo.SelectedSink.Left + 10 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + 10 + 30 + squeezeOvershoot,
                    85);
                  NullifyParameterReplacements(curRoomObj, 10080, false);
                }
                else if (aldavexInfo.ExtraHole == HolePosition.Right)
                {
                  NullifyParameterReplacements(curRoomObj, 10070, false);
                  AddParameterReplacements(curRoomObj, 10080,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + 30 + squeezeOvershoot,
                    85);
                }
                else if (aldavexInfo.ExtraHole == HolePosition.Both)
                {
                  AddParameterReplacements(curRoomObj, 10070,
                    aldavexInfo.SelectedSink.Left + 10 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + 10 + 30 + squeezeOvershoot,
                    85);
                  AddParameterReplacements(curRoomObj, 10080,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + 30 + squeezeOvershoot,
                    85);
                }
                break;

              // These three types share one rule set, identical to the CSevenR/KSeven/MSeven group
              // below.
              case SinkType.CSevenL:
              case SinkType.LSeven:
              case SinkType.NSeven:
                if (aldavexInfo.MixerHole == HolePosition.Middle)
                {
                  AddParameterReplacements(curRoomObj, 10060,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length / 2 - 15 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length / 2 + 15 + squeezeOvershoot,
                    85);
                }
                else if (aldavexInfo.MixerHole == HolePosition.Left)
                {
                  AddParameterReplacements(curRoomObj, 10060,
                    aldavexInfo.SelectedSink.Left + 10 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + 10 + 30 + squeezeOvershoot,
                    85);
                }
                else if (aldavexInfo.MixerHole == HolePosition.Right)
                {
                  AddParameterReplacements(curRoomObj, 10060,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + 30 + squeezeOvershoot,
                    85);
                }
                else
                {
                  NullifyParameterReplacements(curRoomObj, 10060, false);
                }

                if (aldavexInfo.ExtraHole == HolePosition.Left)
                {
                  AddParameterReplacements(curRoomObj, 10070,
                    aldavexInfo.SelectedSink.Left + 10 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + 10 + 30 + squeezeOvershoot,
                    85);
                  NullifyParameterReplacements(curRoomObj, 10080, false);
                }
                else if (aldavexInfo.ExtraHole == HolePosition.Right)
                {
                  NullifyParameterReplacements(curRoomObj, 10070, false);
                  AddParameterReplacements(curRoomObj, 10080,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + 30 + squeezeOvershoot,
                    85);
                }
                else if (aldavexInfo.ExtraHole == HolePosition.Middle)
                {
                  // A middle extra hole goes into the 10080 set at Left + (Length - 30) / 2. With
                  // Left 300 and Length 400 that is 485..515, the same span a middle mixer gets.
                  NullifyParameterReplacements(curRoomObj, 10070, false);
                  AddParameterReplacements(curRoomObj, 10080,
                    aldavexInfo.SelectedSink.Left + (aldavexInfo.SelectedSink.Length - 40 + 10) / 2 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + (aldavexInfo.SelectedSink.Length - 40 + 30 + 10 + 30) / 2 + squeezeOvershoot,
                    85);
                }
                else if (aldavexInfo.ExtraHole == HolePosition.Both)
                {
                  // For two extra holes the y values are written once, and the x values depend on
                  // the mixer so the extras avoid its spot. A middle or absent mixer puts them at
                  // left and right. A left mixer moves the first extra to the middle and keeps the
                  // second at the right. A right mixer keeps the first at the left and moves the
                  // second to the middle.
                  curRoomObj.AddParameterReplacement(10071, new Distance(55));
                  curRoomObj.AddParameterReplacement(10073, new Distance(85));
                  curRoomObj.AddParameterReplacement(10081, new Distance(55));
                  curRoomObj.AddParameterReplacement(10083, new Distance(85));
                  if (aldavexInfo.MixerHole == HolePosition.Middle ||
                      aldavexInfo.MixerHole == HolePosition.NoHole)
                  {
                    curRoomObj.AddParameterReplacement(10070, new Distance(aldavexInfo.SelectedSink.Left + 10 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10072, new Distance(aldavexInfo.SelectedSink.Left + 10 + 30 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10080, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10082, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + 30 + squeezeOvershoot));
                  }
                  else if (aldavexInfo.MixerHole == HolePosition.Left)
                  {
                    curRoomObj.AddParameterReplacement(10070, new Distance(aldavexInfo.SelectedSink.Left + (aldavexInfo.SelectedSink.Length - 40 + 10) / 2 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10072, new Distance(aldavexInfo.SelectedSink.Left + (aldavexInfo.SelectedSink.Length - 40 + 30 + 10 + 30) / 2 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10080, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10082, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + 30 + squeezeOvershoot));
                  }
                  else if (aldavexInfo.MixerHole == HolePosition.Right)
                  {
                    curRoomObj.AddParameterReplacement(10070, new Distance(aldavexInfo.SelectedSink.Left + 10 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10072, new Distance(aldavexInfo.SelectedSink.Left + 10 + 30 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10080, new Distance(aldavexInfo.SelectedSink.Left + (aldavexInfo.SelectedSink.Length - 40 + 10) / 2 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10082, new Distance(aldavexInfo.SelectedSink.Left + (aldavexInfo.SelectedSink.Length - 40 + 30 + 10 + 30) / 2 + squeezeOvershoot));
                  }
                }
                break;

              // Same rules as the CSevenL group, applied to these three types.
              case SinkType.CSevenR:
              case SinkType.KSeven:
              case SinkType.MSeven:
                if (aldavexInfo.MixerHole == HolePosition.Middle)
                {
                  AddParameterReplacements(curRoomObj, 10060,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length / 2 - 15 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length / 2 + 15 + squeezeOvershoot,
                    85);
                }
                else if (aldavexInfo.MixerHole == HolePosition.Left)
                {
                  AddParameterReplacements(curRoomObj, 10060,
                    aldavexInfo.SelectedSink.Left + 10 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + 10 + 30 + squeezeOvershoot,
                    85);
                }
                else if (aldavexInfo.MixerHole == HolePosition.Right)
                {
                  AddParameterReplacements(curRoomObj, 10060,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + 30 + squeezeOvershoot,
                    85);
                }
                else
                {
                  NullifyParameterReplacements(curRoomObj, 10060, false);
                }

                if (aldavexInfo.ExtraHole == HolePosition.Left)
                {
                  AddParameterReplacements(curRoomObj, 10070,
                    aldavexInfo.SelectedSink.Left + 10 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + 10 + 30 + squeezeOvershoot,
                    85);
                  NullifyParameterReplacements(curRoomObj, 10080, false);
                }
                else if (aldavexInfo.ExtraHole == HolePosition.Right)
                {
                  NullifyParameterReplacements(curRoomObj, 10070, false);
                  AddParameterReplacements(curRoomObj, 10080,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + 30 + squeezeOvershoot,
                    85);
                }
                else if (aldavexInfo.ExtraHole == HolePosition.Middle)
                {
                  NullifyParameterReplacements(curRoomObj, 10070, false);
                  AddParameterReplacements(curRoomObj, 10080,
                    aldavexInfo.SelectedSink.Left + (aldavexInfo.SelectedSink.Length - 40 + 10) / 2 + squeezeOvershoot,
                    55,
                    aldavexInfo.SelectedSink.Left + (aldavexInfo.SelectedSink.Length - 40 + 30 + 10 + 30) / 2 + squeezeOvershoot,
                    85);
                }
                else if (aldavexInfo.ExtraHole == HolePosition.Both)
                {
                  curRoomObj.AddParameterReplacement(10071, new Distance(55));
                  curRoomObj.AddParameterReplacement(10073, new Distance(85));
                  curRoomObj.AddParameterReplacement(10081, new Distance(55));
                  curRoomObj.AddParameterReplacement(10083, new Distance(85));
                  if (aldavexInfo.MixerHole == HolePosition.Middle ||
                      aldavexInfo.MixerHole == HolePosition.NoHole)
                  {
                    curRoomObj.AddParameterReplacement(10070, new Distance(aldavexInfo.SelectedSink.Left + 10 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10072, new Distance(aldavexInfo.SelectedSink.Left + 10 + 30 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10080, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10082, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + 30 + squeezeOvershoot));
                  }
                  else if (aldavexInfo.MixerHole == HolePosition.Left)
                  {
                    curRoomObj.AddParameterReplacement(10070, new Distance(aldavexInfo.SelectedSink.Left + (aldavexInfo.SelectedSink.Length - 40 + 10) / 2 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10072, new Distance(aldavexInfo.SelectedSink.Left + (aldavexInfo.SelectedSink.Length - 40 + 30 + 10 + 30) / 2 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10080, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10082, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + 30 + squeezeOvershoot));
                  }
                  else if (aldavexInfo.MixerHole == HolePosition.Right)
                  {
                    curRoomObj.AddParameterReplacement(10070, new Distance(aldavexInfo.SelectedSink.Left + 10 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10072, new Distance(aldavexInfo.SelectedSink.Left + 10 + 30 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10080, new Distance(aldavexInfo.SelectedSink.Left + (aldavexInfo.SelectedSink.Length - 40 + 10) / 2 + squeezeOvershoot));
                    curRoomObj.AddParameterReplacement(10082, new Distance(aldavexInfo.SelectedSink.Left + (aldavexInfo.SelectedSink.Length - 40 + 30 + 10 + 30) / 2 + squeezeOvershoot));
                  }
                }
                break;

              // The mixer is placed only on the right, outside the sink: 20 beyond its right end
              // at y 90..120, so Left 300 and Length 400 give 720..750. A right extra hole gets
              // the same coordinates in the 10080 set; other extra positions write nothing here.
              case SinkType.ESevenL:
                if (aldavexInfo.MixerHole == HolePosition.Right)
                {
                  curRoomObj.AddParameterReplacement(10060, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length + 20 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10061, new Distance(90));
                  curRoomObj.AddParameterReplacement(10062, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length + 20 + 30 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10063, new Distance(120));
                }
                else
                {
                  NullifyParameterReplacements(curRoomObj, 10060, false);
                }
                if (aldavexInfo.ExtraHole == HolePosition.Right)
                {
                  NullifyParameterReplacements(curRoomObj, 10070, false);
                  curRoomObj.AddParameterReplacement(10080, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length + 20 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10081, new Distance(90));
                  curRoomObj.AddParameterReplacement(10082, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length + 20 + 30 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10083, new Distance(120));
                }
                break;

              // Mirror of ESevenL: a left mixer or left extra hole sits 20 before the sink's left
              // end, 30 wide. Left 300 gives 250..280 at y 90..120.
              case SinkType.ESevenR:
                if (aldavexInfo.MixerHole == HolePosition.Left)
                {
                  curRoomObj.AddParameterReplacement(10060, new Distance(aldavexInfo.SelectedSink.Left - 20 - 30 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10061, new Distance(90));
                  curRoomObj.AddParameterReplacement(10062, new Distance(aldavexInfo.SelectedSink.Left - 20 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10063, new Distance(120));
                }
                else
                {
                  NullifyParameterReplacements(curRoomObj, 10060, false);
                }
                if (aldavexInfo.ExtraHole == HolePosition.Left)
                {
                  curRoomObj.AddParameterReplacement(10070, new Distance(aldavexInfo.SelectedSink.Left - 20 - 30 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10071, new Distance(90));
                  curRoomObj.AddParameterReplacement(10072, new Distance(aldavexInfo.SelectedSink.Left - 20 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10073, new Distance(120));
                  NullifyParameterReplacements(curRoomObj, 10080, false);
                }
                break;

              // A middle mixer is offset from the sink centre by +80..+110 at y 90..120, so Left
              // 300 and Length 800 give 780..810. A left mixer takes the usual left spot. A right
              // mixer is zeroed.
              case SinkType.FSevenR:
                if (aldavexInfo.MixerHole == HolePosition.Middle)
                {
                  curRoomObj.AddParameterReplacement(10060, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length / 2 + 80 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10061, new Distance(90));
                  curRoomObj.AddParameterReplacement(10062, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length / 2 + 80 + 30 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10063, new Distance(120));
                }
                else if (aldavexInfo.MixerHole == HolePosition.Left)
                {
                  curRoomObj.AddParameterReplacement(10060, new Distance(aldavexInfo.SelectedSink.Left + 10 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10061, new Distance(55));
                  curRoomObj.AddParameterReplacement(10062, new Distance(aldavexInfo.SelectedSink.Left + 10 + 30 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10063, new Distance(85));
                }
                else
                {
                  NullifyParameterReplacements(curRoomObj, 10060, false);
                }
                if (aldavexInfo.ExtraHole == HolePosition.Left)
                {
                  curRoomObj.AddParameterReplacement(10070, new Distance(aldavexInfo.SelectedSink.Left + 10 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10071, new Distance(55));
                  curRoomObj.AddParameterReplacement(10072, new Distance(aldavexInfo.SelectedSink.Left + 10 + 30 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10073, new Distance(85));
                  NullifyParameterReplacements(curRoomObj, 10080, false);
                }
                break;

              // A middle mixer is offset from the sink centre by -110..-80 at y 90..120, so Left
              // 300 and Length 800 give 590..620. A right mixer takes the usual right spot.
              case SinkType.FSevenL:
                if (aldavexInfo.MixerHole == HolePosition.Middle)
                {
                  curRoomObj.AddParameterReplacement(10060, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length / 2 - 110 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10061, new Distance(90));
                  curRoomObj.AddParameterReplacement(10062, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length / 2 - 110 + 30 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10063, new Distance(120));
                }
                else if (aldavexInfo.MixerHole == HolePosition.Right)
                {
                  curRoomObj.AddParameterReplacement(10060, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10061, new Distance(55));
                  curRoomObj.AddParameterReplacement(10062, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + 30 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10063, new Distance(85));
                }
                else
                {
                  NullifyParameterReplacements(curRoomObj, 10060, false);
                }
                if (aldavexInfo.ExtraHole == HolePosition.Right)
                {
                  // These four values equal what NullifyParameterReplacements(curRoomObj, 10070,
                  // false) writes.
                  curRoomObj.AddParameterReplacement(10070, new Distance(0));
                  curRoomObj.AddParameterReplacement(10071, new Distance(0));
                  curRoomObj.AddParameterReplacement(10072, new Distance(0.01));
                  curRoomObj.AddParameterReplacement(10073, new Distance(0.01));
                  curRoomObj.AddParameterReplacement(10080, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10081, new Distance(55));
                  curRoomObj.AddParameterReplacement(10082, new Distance(aldavexInfo.SelectedSink.Left + aldavexInfo.SelectedSink.Length - 40 + 30 + squeezeOvershoot));
                  curRoomObj.AddParameterReplacement(10083, new Distance(85));
                }
                break;
            }
          }
        }
      }
      else
      {
        MessageBox.Show("Tuotekoodin parsinnassa ongelmia. Tuotetta ei voitu lisätä.");
        this.Close();
        return;
      }
      if (curRoomObj != null)
      {
        Distance curPosX = new Distance(0);
        Distance curPosY = new Distance(0);
        Distance curPosZ = new Distance(0);
        double curOrientationZ = CurRoom.CursorOrientation;
        // An edited worktop keeps the replaced object's position and rotation. The room cursor
        // orientation is set to match it as well.
        if (isEdited)
        {
          curPosX = oldX;
          curPosY = oldY;
          curPosZ = oldZ;
          curOrientationZ = oldOrientationZ;
          CurRoom.SetCursorOrientation(curOrientationZ);
        }
        else
        {
          // A new worktop takes x and y from the room cursor, but its Z is always replaced by the
          // install height.
          CurRoom.GetCursorPosition(ref curPosX, ref curPosY, ref curPosZ);
          curPosZ = new Distance(_installHeight);
        }
        curRoomObj.SetObjectPos(curPosX, curPosY, curPosZ);
        // Empty entries are dropped, so "a,,b" creates two extras and an empty string creates
        // none; entries are not trimmed. Each extra is created at the worktop's position and
        // linked as a sub item, which lets DeleteOldSelectedItemPlusLinks remove it with the
        // worktop later.
        var extras = extrasStr.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var extraProductCode in extras)
        {
          int linkedObjRef = (CurRoom).CreateObject(curCatRef.LocalCatId, extraProductCode, new Distance(0), new Distance(0), new Distance(0),
                                                              curPosX, curPosY, curPosZ, 0);
          curRoomObj.LinkSubItem(linkedObjRef);
        }
        curRoomObj.SetObjectOrientation(0, 0, curOrientationZ);
        // The cursor moves Length along the orientation, converted from degrees to radians.
        // Orientation 90 with Length 1200 leaves x about the same and adds 1200 to y, so the next
        // item starts at the worktop's far end.
        Distance newTempX = new Distance(curPosX.Value + Math.Cos(2 * Math.PI * curOrientationZ / 360f) * aldavexInfo.Length);
        Distance newTempY = new Distance(curPosY.Value + Math.Sin(2 * Math.PI * curOrientationZ / 360f) * aldavexInfo.Length);
        CurRoom.SetCursorPosition(newTempX, newTempY, curPosZ);
        // Price is stored in hundredths, rounded by adding 0.005 and truncating: 19.999 gives
        // 2000.4, then 2000; 12.5 gives 1250.5, then 1250.
        curRoomObj.SetRetailPrice((int)((price + 0.005) * 100));
        curRoomObj.SetVATCategory(1);
        var vatProfiles = CurRoom.GetSystem().GetVATProfileNames();
        // The first system VAT profile is assigned only when the room has no profile name yet and
        // at least one profile exists.
        if (vatProfiles.Count > 0 && string.IsNullOrEmpty(CurRoom.VATProfileName))
        {
          CurRoom.SetVATProfile(vatProfiles.FirstOrDefault());
        }
        // Resolve runs after every parameter, position and link is set. The form closes only on
        // this path, once an object was created.
        curRoomObj.ForceResolve();
        this.Close();
      }
    }

    /// <summary>
    /// Tries the current culture first, then again with each '.' turned into ','. For example,
    /// where the decimal separator is a comma, "12.50" can fail the first parse and succeed as
    /// "12,50". Text that fails both parses yields 0. The ref parameter returns the rewritten
    /// string to the caller.
    /// </summary>
    private static double GetPrice(ref string priceStr)
    {
      if (!double.TryParse(priceStr, out double price))
      {
        priceStr = priceStr.Replace('.', ',');

        if (!double.TryParse(priceStr, out price))
        {
          price = 0;
        }
      }

      return price;
    }

    /// <summary>
    /// truelyNull true writes 0, 0, 0, 0; false writes 0, 0, 0.01, 0.01, so the second x and y are
    /// not zero.
    /// </summary>
    private static void NullifyParameterReplacements(RoomObj curRoomObj, int firstId, bool truelyNull)
    {
      AddParameterReplacements(curRoomObj, firstId, 0, 0, truelyNull ? 0 : 0.01, truelyNull ? 0 : 0.01);
    }

    /// <summary>
    /// Position and orientation are read into the caller's refs before anything is deleted. Linked
    /// sub items are deleted from the last index down, and then the object itself. It returns true
    /// every time, so the caller's isEdited becomes true once any object has been replaced.
    /// </summary>
    private bool DeleteOldSelectedItemPlusLinks(ref Distance oldX, ref Distance oldY, ref Distance oldZ, ref double oldOrientationX, ref double oldOrientationY, ref double oldOrientationZ, RoomObj selectedObject)
    {
      selectedObject.GetObjectPos(ref oldX, ref oldY, ref oldZ);
      selectedObject.GetObjectOrientation(ref oldOrientationX, ref oldOrientationY, ref oldOrientationZ);
      ReadOnlyCollection<RoomObj> linkedObjects = selectedObject.GetSubItems();
      for (int i = linkedObjects.Count - 1; i >= 0; i--)
      {
        (CurRoom).DeleteRoomObject(linkedObjects[i].ObjectRef);
      }
      (CurRoom).DeleteRoomObject(selectedObject.ObjectRef);
      return true;
    }

    /// <summary>
    /// isEdited stays false unless a selected object parses and is deleted. With several selected
    /// objects every parsable one is deleted, and the refs keep the position of the last one. The
    /// multi-selection branch always parses as Seitsikko, while the single branch uses the type
    /// argument.
    /// </summary>
    private void GetSelectedObjects(TableType type, out bool isEdited, ref Distance oldX, ref Distance oldY, ref Distance oldZ, ref double oldOrientationX, ref double oldOrientationY, ref double oldOrientationZ)
    {
      isEdited = false;
      ReadOnlyCollection<RoomObj> selectedObjects = CurRoom.GetSelectedObjects();
      if (selectedObjects.Count > 1)
      {
        foreach (RoomObj roomObject in selectedObjects)
        {
          AldavexParser.GetAldavexInfoText(TableType.Seitsikko, roomObject.OrderCode, out AldavexInfo aldavexInfo);
          if (aldavexInfo != null)
          {
            isEdited = DeleteOldSelectedItemPlusLinks(ref oldX, ref oldY, ref oldZ, ref oldOrientationX, ref oldOrientationY, ref oldOrientationZ, roomObject);
          }
        }
      }
      else if (selectedObjects.Count == 1)
      {
        AldavexParser.GetAldavexInfoText(type, selectedObjects[0].OrderCode, out AldavexInfo aldavexInfo);
        if (aldavexInfo != null)
        {
          isEdited = DeleteOldSelectedItemPlusLinks(ref oldX, ref oldY, ref oldZ, ref oldOrientationX, ref oldOrientationY, ref oldOrientationZ, selectedObjects[0]);
        }
      }
    }

    /// <summary>
    /// Disposes the component container only when disposing and the container exists, then lets the
    /// base Form dispose its child controls, including the browser.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the window and browser by hand. The sizes come from the screen's working area as
    /// Width - Left and Height - Top: Left 0, Width 1920 and Height 1040 give a 1920x1040 client
    /// area and a 1920x1013 browser. A non-empty oldProductCode is appended to the configured URL
    /// unescaped, after "&amp;code=". Any exception while building the Uri is swallowed, so the
    /// form still opens with no page loaded. The browser is added to Controls only after its Url is
    /// set.
    /// </summary>
    private void InitializeComponent(string oldProductCode)
    {
      this.SuspendLayout();

      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
      this.Name = "AldavexWebDesigner";
      this.ShowIcon = false;
      this.WindowState = FormWindowState.Maximized;

      webBrowser1 = new WebBrowser();
      webBrowser1.Location = new Point(0, 0);
      webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
      webBrowser1.Name = "webBrowser1";
      webBrowser1.TabIndex = 0;

      var rectangle = Screen.GetWorkingArea(this);
      int width = rectangle.Width - rectangle.Left;
      int height = rectangle.Height - rectangle.Top;

      ClientSize = new Size(width, height);
      this.Location = new Point(0, 0);
      webBrowser1.Size = new Size(width, height - 27);

      this.ResumeLayout(false);
      this.PerformLayout();

      // Fire up the browser
      this.SuspendLayout();
      try
      {
        if (oldProductCode == "")
        {
          webBrowser1.Url = new Uri(WebIntegrationSettings.AldavexDesignerUrl, UriKind.Absolute);
        }
        else
        {
          webBrowser1.Url = new Uri(WebIntegrationSettings.AldavexDesignerUrl + "&code=" + oldProductCode, UriKind.Absolute);
        }
      }
      catch (Exception)
      {
      }
      AutoScaleMode = AutoScaleMode.Dpi;
      AutoScroll = true;
      AutoSize = true;
      AutoSizeMode = AutoSizeMode.GrowOnly;
      WindowState = FormWindowState.Maximized;
      this.Controls.Add(webBrowser1);
      this.Name = "Aldavex*Designer";
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = "Aldavex*Designer";
      this.SetStyle(ControlStyles.FixedHeight, true);
      this.SetStyle(ControlStyles.FixedWidth, true);
      this.SetStyle(ControlStyles.Selectable, false);
      this.ResumeLayout(true);
    }

    #endregion Methods
  }
}
