/*
 * Modal form for entering an Aldavex product code and pricing it. The details button passes the
 * code to AldavexParser.GetAldavexInfoText, shows the returned text and keeps the parsed result in
 * si; the price fields and the create button are enabled only when that result is non-null.
 * Leaving the retail price field recomputes the price including 24% VAT. The create button copies
 * the code and the retail price text into retCode and retPrice and closes, so a caller reads those
 * fields after ShowDialog returns; if the form is closed any other way they stay empty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FusionExtensions.FusionWebIntegration
{
    public class AldavexDialog : Form
    {
        /// <summary>
        /// Result of the last details lookup; null until a code parses, and retailPrice_Leave
        /// recalculates only while it is set.
        /// </summary>
        public AldavexInfo si;
        public TableType Type;
        public Fusion.Scripting.Room curRoom { get; set; }
        public Fusion.Scripting.RoomObj curRoomObj { get; set; }

        #region Form Fields
        private IContainer components;
        private TextBox ProductCodeText;
        private Label label1;
        private Button button1;
        private Button button2;
        private TextBox InfoText;
        private Label label2;
        private Label label3;
        private TextBox heightFromFloor;
        private Label label4;
        private TextBox purchasePrice;
        private Label label5;
        private TextBox retailPrice;
        private Label label6;
        private TextBox priceIncVAT; 
        #endregion

        private Label label7;
        private TextBox VATClass;
        /// <summary>
        /// Filled only by button1_Click; the retail price is handed back as the raw text of the
        /// field, not as a number.
        /// </summary>
        public string retCode = "";
        public string retPrice = "";

        /// <summary>
        /// The controls must exist before the initial code and price can be written, hence
        /// InitializeComponent first; a null or empty code leaves the field blank, and the price is
        /// written with two decimals in the current culture.
        /// </summary>
        public AldavexDialog(TableType type, string productCode, double price)
        {
            Type = type;
            InitializeComponent();
            if (!string.IsNullOrEmpty(productCode))
            {
                ProductCodeText.Text = productCode;
            }
            retailPrice.Text = price.ToString("F2");
        }

        private void button1_Click(object sender, EventArgs e)
        {
            retCode = ProductCodeText.Text;
            retPrice = retailPrice.Text;
            Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // si is replaced on every press, so a failed lookup after a good one disables the
            // fields again.
            InfoText.Text = AldavexParser.GetAldavexInfoText(Type,ProductCodeText.Text, out si);
            if (si != null)
            {
                heightFromFloor.Enabled = true;
                purchasePrice.Enabled = true;
                retailPrice.Enabled = true;
                VATClass.Enabled = true;
                button1.Enabled = true;
            }
            else
            {
                heightFromFloor.Enabled = false;
                purchasePrice.Enabled = false;
                retailPrice.Enabled = false;
                priceIncVAT.Enabled = false;
                VATClass.Enabled = false;
                button1.Enabled = false;
            }
        }

        private void retailPrice_Leave(object sender, EventArgs e)
        {
            if (si != null)
            {
                double price;
                // Parsing uses the current culture; text that does not parse leaves the
                // VAT-inclusive field unchanged. Example: a retail price of 50 gives 62.00.
                if (double.TryParse(retailPrice.Text, out price))
                {
                    var priceIncVat = price * 124.0/100.0;
                    priceIncVAT.Text = priceIncVat.ToString("F2");
                }
            }
            
        }

        #region Form Construction

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ProductCodeText = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.InfoText = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.heightFromFloor = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.purchasePrice = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.retailPrice = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.priceIncVAT = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.VATClass = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // ProductCodeText
            // 
            this.ProductCodeText.Location = new System.Drawing.Point(12, 36);
            this.ProductCodeText.Name = "ProductCodeText";
            this.ProductCodeText.Size = new System.Drawing.Size(352, 20);
            this.ProductCodeText.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(168, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Anna Aldavex Designerin tuotekoodi:";
            // 
            // button1
            // 
            this.button1.Enabled = false;
            this.button1.Location = new System.Drawing.Point(499, 206);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(141, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "Luo kursorin kohtaan";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(289, 62);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 3;
            this.button2.Text = "Näytä tiedot";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // InfoText
            // 
            this.InfoText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
                ((byte)(0)));
            this.InfoText.Location = new System.Drawing.Point(12, 110);
            this.InfoText.Multiline = true;
            this.InfoText.Name = "InfoText";
            this.InfoText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.InfoText.Size = new System.Drawing.Size(352, 317);
            this.InfoText.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Enabled = false;
            this.label2.Location = new System.Drawing.Point(12, 93);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(40, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Tiedot:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(370, 39);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(85, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Korkeus lattiasta";
            // 
            // heightFromFloor
            // 
            this.heightFromFloor.Enabled = false;
            this.heightFromFloor.Location = new System.Drawing.Point(464, 36);
            this.heightFromFloor.Name = "heightFromFloor";
            this.heightFromFloor.Size = new System.Drawing.Size(100, 20);
            this.heightFromFloor.TabIndex = 7;
            this.heightFromFloor.Text = "890";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(370, 70);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(52, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Ostohinta";
            // 
            // purchasePrice
            // 
            this.purchasePrice.Enabled = false;
            this.purchasePrice.Location = new System.Drawing.Point(464, 67);
            this.purchasePrice.Name = "purchasePrice";
            this.purchasePrice.Size = new System.Drawing.Size(100, 20);
            this.purchasePrice.TabIndex = 7;
            this.purchasePrice.Text = "0,00";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(370, 101);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(70, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Vähittäishinta";
            // 
            // retailPrice
            // 
            this.retailPrice.Enabled = false;
            this.retailPrice.Location = new System.Drawing.Point(464, 98);
            this.retailPrice.Name = "retailPrice";
            this.retailPrice.Size = new System.Drawing.Size(100, 20);
            this.retailPrice.TabIndex = 7;
            this.retailPrice.Text = "0,00";
            this.retailPrice.Leave += new System.EventHandler(this.retailPrice_Leave);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(370, 132);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(96, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "Hinta sis. ALV 24%";
            // 
            // priceIncVAT
            // 
            this.priceIncVAT.Enabled = false;
            this.priceIncVAT.Location = new System.Drawing.Point(464, 129);
            this.priceIncVAT.Name = "priceIncVAT";
            this.priceIncVAT.Size = new System.Drawing.Size(100, 20);
            this.priceIncVAT.TabIndex = 7;
            this.priceIncVAT.Text = "0,00";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(370, 163);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(62, 13);
            this.label7.TabIndex = 6;
            this.label7.Text = "ALV luokka";
            // 
            // VATClass
            // 
            this.VATClass.Enabled = false;
            this.VATClass.Location = new System.Drawing.Point(464, 160);
            this.VATClass.Name = "VATClass";
            this.VATClass.Size = new System.Drawing.Size(100, 20);
            this.VATClass.TabIndex = 7;
            this.VATClass.Text = "1";
            // 
            // AldavexDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(652, 439);
            this.Controls.Add(this.VATClass);
            this.Controls.Add(this.priceIncVAT);
            this.Controls.Add(this.retailPrice);
            this.Controls.Add(this.purchasePrice);
            this.Controls.Add(this.heightFromFloor);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.InfoText);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ProductCodeText);
            this.Name = "Aldavex*Designer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Aldavex*Designer";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion 

        #endregion
    }
}
