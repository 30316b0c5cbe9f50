/*
 * Hosts the Aldavex back panel configurator web page in a modal form, and turns the product code
 * the page sends back into a panel object in the Fusion room. The constructor finds an Aldavex
 * catalogue, preloads the page with the code of a single selected panel, and picks a mounting
 * height from the room's height table. The page then calls UtilizeCodeAndPrice through the
 * browser's scripting bridge. That method replaces the selected panel if there was one, adds the
 * new panel with its size, position, orientation and retail price, and closes the form. Both steps
 * share CurRoom, and new panels are placed at the _installHeight set in the constructor.
 */
using Fusion.Scripting;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System.Linq;


//!#r "System.Drawing.dll"
//!#r "System.Windows.Forms.dll"
//!#r "Newtonsoft.Json"


namespace FusionExtensions.AldavexBackPanelIntegration
{
    /// <summary>
    /// WebBrowser.ObjectForScripting accepts only COM-visible objects. This attribute lets page
    /// script reach the public methods of this form through window.external.
    /// </summary>
    [ComVisible(true)] 
    public class AldavexBackPanel : Form
    {
        private const int _aldavexUID = 1325485444; // Local ID Hash of BM Basic and Self assembly Aldavex catalog
        private const string _aldavexIdString = "aldavex"; // this is to detect if user has catalogs named Aldavex available (or edited catalog id in internal testing)
        /// <summary>
        /// This name and the next are compared as lowercase substrings of height table entry names
        /// in the constructor.
        /// </summary>
        private const string _tabletopUpper = "tason yläreuna";
        private const string _highLowerCabinet = "korkea alakaappi";
        private readonly double _installHeight = 900.0f; // Default mounting height of 900mm for panel in case no heightcodes defined in Fusion with lenght 'tabletop' 

        public Room CurRoom { get; set; }
        public double Price;
        public string ProductCode;

        private System.ComponentModel.IContainer components = null;
        private WebBrowser webBrowser1;

        public AldavexBackPanel(Room room)
        {
            CurRoom = room;

            // Looks up the catalogue by its unique ID first, then falls back to the first
            // catalogue whose lowercased name contains "aldavex".
            ReadOnlyCollection<CatRef> catRefs = CurRoom.GetCatRefs();
            CatRef aldavexCatref = null;
            foreach (CatRef catRef in catRefs)
            {
                if (catRef.CatUniqueId == _aldavexUID)
                {
                    aldavexCatref = catRef;
                    break;
                }
            }
            if (aldavexCatref == null)
            {
                foreach (CatRef catRef in catRefs)
                {
                    if (catRef.CatName.ToLower().Contains(_aldavexIdString))
                    {
                        aldavexCatref = catRef;
                        break;
                    }
                }
            }
            if (aldavexCatref == null)
            {
                MessageBox.Show("Virhe: Yhtään Aldavex-luetteloa ei ole käytössäsi.");
                // The constructor returns before InitializeComponent runs, so webBrowser1 stays
                // null. ScriptMain detects this case through IsDisposed.
                Close();
                return;
            }
            ProductCode = "";
            string oldProductCode = "";
            ReadOnlyCollection<RoomObj> selectedOjects = CurRoom.GetSelectedObjects();
            // An existing panel is offered for editing only when exactly one object is selected
            // and its order code parses as a back panel code.
            if (selectedOjects.Count == 1)
            {
                FusionWebIntegration.AldavexBackPanelParser.GetAldavexInfoText(selectedOjects[0].OrderCode, out FusionWebIntegration.AldavexBackPanelInfo parsedInfoPanel);
                if (parsedInfoPanel != null)
                {
                    oldProductCode = selectedOjects[0].OrderCode;
                }
            }
            // Creates webBrowser1, so it must run before the browser settings on the next lines.
            InitializeComponent(oldProductCode);
            ShowIcon = false;
            webBrowser1.ScriptErrorsSuppressed = true;
            // Exposes the public methods of this form, including UtilizeCodeAndPrice, to the
            // loaded page's script.
            webBrowser1.ObjectForScripting = this;

            //Search suitable height code for the panel.
            ReadOnlyCollection<Height> heights = CurRoom.GetMainCatRef().GetHeightTable();
            DLTBlock dlt = CurRoom.GetDefaultDLTBlock();
            foreach (Height height in heights)
            {
                if (height.EntryName.ToLower().Contains(_tabletopUpper))
                {
                    Distance dist = height.GetEntryHeight(dlt.SeriesID);
                    _installHeight = dist.Value;
                    break;
                }
            }
            // This loop runs after the first one, so a matching entry here overrides the earlier
            // height. For example, entries of 850 and 870 give 870 + 30 = 900.
            foreach (Height height in heights)
            {
                if (height.EntryName.ToLower().Contains(_highLowerCabinet))
                {
                    Distance dist = height.GetEntryHeight(dlt.SeriesID);
                    _installHeight = dist.Value + 30.0f;
                    break;
                }
            }

        }

        /// <summary>
        /// Called from page script with the configured code and price; planCode and extrasStr are
        /// not read here. The catalogue lookup repeats the constructor's lookup by ID with a
        /// fallback by name.
        /// </summary>
        public void UtilizeCodeAndPrice(string productCode, string priceStr, string planCode, string extrasStr) /* set visibility as public in order to call method from javascript */
        {
            if (!double.TryParse(priceStr, out double price))
            {
                // In a culture whose decimal mark is a comma, "19.99" can fail the first parse.
                // Retried as "19,99", it gives 19.99. When both parses fail, the price becomes 0.
                priceStr = priceStr.Replace('.', ','); // retry with comma as decimal mark
                if (!double.TryParse(priceStr, out price))
                {
                    price = 0.0f;
                }
            }
            ReadOnlyCollection<CatRef> catRefs = CurRoom.GetCatRefs();
            CatRef aldavexCatref = null;
            foreach (CatRef catRef in catRefs)
            {
                if (catRef.CatUniqueId == _aldavexUID)
                {
                    aldavexCatref = catRef;
                    break;
                }
            }
            if (aldavexCatref == null)
            {
                foreach (CatRef catRef in catRefs)
                {
                    if (catRef.CatName.ToLower().Contains(_aldavexIdString))
                    {
                        aldavexCatref = catRef;
                        break;
                    }
                }
            }
            if (aldavexCatref == null)
            {
                MessageBox.Show("Virhe: Yhtään Aldavex-luetteloa ei ole käytössäsi.");
                Close();
                return;
            }
            Catalogue aldavex = aldavexCatref.GetCat();
            FusionWebIntegration.AldavexBackPanelInfo parsedInfoPanel;
            FusionWebIntegration.AldavexBackPanelParser.GetAldavexInfoText(productCode, out parsedInfoPanel);
            // In case user was editing previously added panel, we need to delete old panel and get its position and orientation settings
            bool fetchdExistingCoordinates = false;
            Distance oldX = new Distance(0.0f);
            Distance oldY = new Distance(0.0f);
            Distance oldZ = new Distance(0.0f);
            double oldOrientationX = 0.0f;
            double oldOrientationY = 0.0f;
            double oldOrientationZ = 0.0f;

            // A code that fails to parse adds nothing. The user gets a message and the form
            // closes.
            if (parsedInfoPanel != null)
            {
                int newObjRef = 0;

                ReadOnlyCollection<RoomObj> selectedOjects = CurRoom.GetSelectedObjects();
                if (selectedOjects.Count == 1)
                {
                    FusionWebIntegration.AldavexBackPanelParser.GetAldavexInfoText(selectedOjects[0].OrderCode, out FusionWebIntegration.AldavexBackPanelInfo parsedInfoPanelOld);
                    if (parsedInfoPanelOld != null)
                    {
                        // The old panel is deleted before the new one is added, and its position
                        // and Z rotation are reused for the replacement.
                        fetchdExistingCoordinates = DeleteOldSelectedItemAndGetPositionAndOrientation(ref oldX, ref oldY, ref oldZ, ref oldOrientationX, ref oldOrientationY, ref oldOrientationZ, selectedOjects[0]);
                    }
                }
                
                if (parsedInfoPanel.Type == FusionWebIntegration.BackPanelType.Panel)
                {
                    // The template is chosen by panel type, and the code from the page is passed
                    // as the order code.
                    newObjRef = CurRoom.AddNonStandardTemplate(aldavexCatref.LocalCatId, "PANEL300+", productCode, 2, 3);

                }
                else if (parsedInfoPanel.Type == FusionWebIntegration.BackPanelType.US)
                {
                    newObjRef = CurRoom.AddNonStandardTemplate(aldavexCatref.LocalCatId, "US", productCode, 2, 3);
                }
                RoomObj roomObj = CurRoom.GetObjectByRef(newObjRef);
                if (roomObj != null)
                {
                    if (parsedInfoPanel.Type == FusionWebIntegration.BackPanelType.Panel)
                    {
                        roomObj.SetDescription("Taustalevy PA");
                    }
                    else if (parsedInfoPanel.Type == FusionWebIntegration.BackPanelType.US)
                    {
                        roomObj.SetDescription("Taustalevy US");
                    }

                    ObjectDimensions objDims = new ObjectDimensions();
                    // The thickness is used as the object's depth, between length and height.
                    objDims.SetGraphic(new Distance((double)parsedInfoPanel.Length), new Distance((double)parsedInfoPanel.Thickness), new Distance((double)parsedInfoPanel.Height));
                    roomObj.SetDimensions(objDims);

                    Distance instX = new Distance(0.0f);
                    Distance instY = new Distance(0.0f);
                    Distance instZ = new Distance(0.0f);
                    double orientation = CurRoom.CursorOrientation;
                    if (fetchdExistingCoordinates)
                    {
                        instX = oldX;
                        instY = oldY;
                        instZ = oldZ;
                        orientation = oldOrientationZ;
                        CurRoom.SetCursorOrientation(orientation);
                    }
                    else
                    {
                        // A new panel takes the cursor's X and Y, but its Z is replaced by the
                        // mounting height chosen in the constructor.
                        CurRoom.GetCursorPosition(ref instX, ref instY, ref instZ);
                        instZ = new Distance(_installHeight);
                    }
                    roomObj.SetObjectOrientation(0.0f, 0.0f, orientation);

                    // Advances the cursor along its orientation, converted from degrees to
                    // radians, by the panel length, so the next panel can follow on. For example,
                    // an orientation of 0 with X 500 and length 1200 moves the cursor to X 1700.
                    // When editing, SetCursorOrientation has already applied the old panel's
                    // orientation.
                    Distance newCursorX = new Distance(instX.Value + Math.Cos(2 * Math.PI * CurRoom.CursorOrientation / 360) * parsedInfoPanel.Length);
                    Distance newCursorY = new Distance(instY.Value + Math.Sin(2 * Math.PI * CurRoom.CursorOrientation / 360) * parsedInfoPanel.Length);
                    CurRoom.SetCursorPosition(newCursorX, newCursorY, instZ);
                    roomObj.SetObjectPos(instX, instY, instZ);

                    // The price is stored in hundredths, rounded: 19.99 gives 1999.
                    roomObj.SetRetailPrice((int)((price + 0.005) * 100));
                    roomObj.SetVATCategory(1);
                    ReadOnlyCollection<string> vatProfilesNames = CurRoom.GetSystem().GetVATProfileNames();
                    // A room without a VAT profile gets the first profile the system lists.
                    if (vatProfilesNames.Count > 0 && string.IsNullOrEmpty(CurRoom.VATProfileName))
                    {
                        CurRoom.SetVATProfile(vatProfilesNames.FirstOrDefault());
                    }
                    roomObj.ForceResolve();
                    // Closing the form lets ShowDialog in ScriptMain return.
                    Close();
                }
            }
            else
            {
                MessageBox.Show("Tuotekoodin parsinnassa ongelmia. Tuotetta ei voitu lisätä.");
                Close();
            }
        }

        /// <summary>
        /// Position and orientation must be read before deletion, because the object is gone
        /// afterwards. The method returns true on every path that doesn't throw.
        /// </summary>
        private bool DeleteOldSelectedItemAndGetPositionAndOrientation(ref Distance oldX, ref Distance oldY, ref Distance oldZ, ref double oldOrientationX, ref double oldOrientationY, ref double oldOrientationZ, RoomObj selectedObject)
        {
            selectedObject.GetObjectPos(ref oldX, ref oldY, ref oldZ);
            selectedObject.GetObjectOrientation(ref oldOrientationX, ref oldOrientationY, ref oldOrientationZ);
            CurRoom.DeleteRoomObject(selectedObject.ObjectRef);
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// With a previous code, it is added to the configured URL as a further query parameter
        /// after "&amp;". If the URL can't be built, the exception is discarded and the browser
        /// loads no page.
        /// </summary>
        private void InitializeComponent(string oldProductCode)
        {
            this.webBrowser1 = new WebBrowser();
            this.SuspendLayout();

            // webBrowser1
            this.webBrowser1.Location = new Point(0, 0);
            this.webBrowser1.MinimumSize = new Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.TabIndex = 0;
            try
            {
                if(oldProductCode == "")
                {
                    webBrowser1.Url = new Uri(FusionWebIntegration.WebIntegrationSettings.AldavexBackPanelUrl, UriKind.Absolute);
                }
                else
                {
                    webBrowser1.Url = new Uri(FusionWebIntegration.WebIntegrationSettings.AldavexBackPanelUrl + "&code="+ oldProductCode, UriKind.Absolute);
                }
            }
            catch (Exception)
            {
            }
            // Form properties
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = true;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ClientSize = new Size(1766, 1050);
            if (ClientSize.Width > Screen.PrimaryScreen.WorkingArea.Size.Width || ClientSize.Height > Screen.PrimaryScreen.WorkingArea.Size.Height)
            {
                WindowState = FormWindowState.Maximized;
            }
            webBrowser1.Size = new System.Drawing.Size(ClientSize.Width - 20, ClientSize.Height - 40);

            Controls.Add(this.webBrowser1);
            Name = "Aldavex back panel integration";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Aldavex back panel integration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
