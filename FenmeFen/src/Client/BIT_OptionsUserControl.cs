/*
 * Builds the plugin's options page as a two-column table of check boxes, numeric fields and colour
 * and font buttons. Each setting is a property that reads from and writes to its control, so the
 * page keeps no copy of its own. Colour buttons hold their value in BackColor. Font buttons hold
 * the encoded string in Tag and its decoded form in Text, which the font dialog parses back. Each
 * Default method resets one group of settings from BIT_OptionsDialogPlugin's defaults.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using VideoOS.Platform.Client;

namespace FenmeFen.Client
{
    /// <summary>
    /// The options page. Colours are kept as HTML strings and fonts as HTML-encoded FontConverter
    /// strings, as BIT_OptionsDialogPlugin stores them.
    /// </summary>
    class BIT_OptionsUserControl : OptionsDialogUserControl
    {
        /// <summary>
        /// Two columns: a check box spans both, while every other setting takes a label cell and a
        /// control cell, so each Add call in the constructor fills exactly one row in the order it
        /// is made.
        /// </summary>
        private readonly TableLayoutPanel _table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
        private readonly CheckBox _enablePlugin;
        private readonly CheckBox _enableKeepAlive;
        private readonly CheckBox _enableObjectClassification;
        private readonly CheckBox _enableProperties;
        private readonly CheckBox _enableNativeOverlays;
        private readonly CheckBox _enableObjectTrajectory;
        private readonly NumericUpDown _thresholdPercentage;
        private readonly NumericUpDown _maxNumberOfObjects;
        private readonly Button _colorRegularObject;
        private readonly Button _colorAlarmObject;
        private readonly Button _colorThermalObject;
        private readonly Button _colorThermalAlarmObject;
        private readonly Button _colorObjectTrajectory;
        private readonly Button _colorFireObject;
        private readonly Button _colorSmokeObject;
        private readonly Button _colorOutOfBounds;
        private readonly Button _colorCounter;
        private readonly Button _fontCounter;
        private readonly Button _colorObjectProp;
        private readonly Button _fontObjectProp;

        /// <summary>
        /// The order of the Add calls is the order of the rows on the page; the fields can be
        /// readonly because they are assigned only here.
        /// </summary>
        public BIT_OptionsUserControl()
        {
            Controls.Add(_table);
            _enablePlugin = AddCheckBox("Enable plugin");
            _enableKeepAlive = AddCheckBox("Keep tracks alive");
            _enableObjectClassification = AddCheckBox("Object classification");
            _enableProperties = AddCheckBox("Object properties");
            _enableNativeOverlays = AddCheckBox("Native overlays");
            _enableObjectTrajectory = AddCheckBox("Object trajectory");
            _thresholdPercentage = AddNumeric("Threshold (%)", 100);
            _maxNumberOfObjects = AddNumeric("Maximum number of objects", 1000);
            _colorRegularObject = AddButton("Object colour", ColorButton_Click);
            _colorAlarmObject = AddButton("Alarm object colour", ColorButton_Click);
            _colorThermalObject = AddButton("Thermal object colour", ColorButton_Click);
            _colorThermalAlarmObject = AddButton("Thermal alarm colour", ColorButton_Click);
            _colorObjectTrajectory = AddButton("Trajectory colour", ColorButton_Click);
            _colorFireObject = AddButton("Fire colour", ColorButton_Click);
            _colorSmokeObject = AddButton("Smoke colour", ColorButton_Click);
            _colorOutOfBounds = AddButton("Out of bounds colour", ColorButton_Click);
            _colorCounter = AddButton("Counter colour", ColorButton_Click);
            _fontCounter = AddButton("Counter font", FontButton_Click);
            _colorObjectProp = AddButton("Object properties colour", ColorButton_Click);
            _fontObjectProp = AddButton("Object properties font", FontButton_Click);
        }

        public bool EnablePlugin { get => _enablePlugin.Checked; set => _enablePlugin.Checked = value; }
        public bool EnableKeepAlive { get => _enableKeepAlive.Checked; set => _enableKeepAlive.Checked = value; }
        public bool EnableObjectClassification { get => _enableObjectClassification.Checked; set => _enableObjectClassification.Checked = value; }
        public bool EnableProperties { get => _enableProperties.Checked; set => _enableProperties.Checked = value; }
        public bool EnableNativeOverlays { get => _enableNativeOverlays.Checked; set => _enableNativeOverlays.Checked = value; }
        public bool EnableObjectTrajectory { get => _enableObjectTrajectory.Checked; set => _enableObjectTrajectory.Checked = value; }
        /// <summary>
        /// Values run from 0 up to the maximum given to AddNumeric, 100 or 1000; setting one
        /// outside that range makes NumericUpDown throw ArgumentOutOfRangeException.
        /// </summary>
        public decimal ThresholdPercentage { get => _thresholdPercentage.Value; set => _thresholdPercentage.Value = value; }
        public decimal MaxNumberOfObjects { get => _maxNumberOfObjects.Value; set => _maxNumberOfObjects.Value = value; }
        /// <summary>
        /// Colours go through ColorTranslator: a named colour comes back as its name, e.g. Red, and
        /// any other as #RRGGBB, so alpha is lost on a round trip.
        /// </summary>
        public string ColorRegularObject { get => GetColor(_colorRegularObject); set => SetColor(_colorRegularObject, value); }
        public string ColorAlarmObject { get => GetColor(_colorAlarmObject); set => SetColor(_colorAlarmObject, value); }
        public string ColorThermalObject { get => GetColor(_colorThermalObject); set => SetColor(_colorThermalObject, value); }
        public string ColorThermalAlarmObject { get => GetColor(_colorThermalAlarmObject); set => SetColor(_colorThermalAlarmObject, value); }
        public string ColorObjectTrajectory { get => GetColor(_colorObjectTrajectory); set => SetColor(_colorObjectTrajectory, value); }
        public string ColorFireObject { get => GetColor(_colorFireObject); set => SetColor(_colorFireObject, value); }
        public string ColorSmokeObject { get => GetColor(_colorSmokeObject); set => SetColor(_colorSmokeObject, value); }
        public string ColorOutOfBounds { get => GetColor(_colorOutOfBounds); set => SetColor(_colorOutOfBounds, value); }
        public string ColorCounter { get => GetColor(_colorCounter); set => SetColor(_colorCounter, value); }
        /// <summary>
        /// Read from Tag, not Text: Tag holds the HTML-encoded string as stored, Text the decoded
        /// one shown to the user. Until a setter or FontButton_Click runs, Tag is null.
        /// </summary>
        public string FontCounter { get => (string)_fontCounter.Tag; set => SetFont(_fontCounter, value); }
        public string ColorObjectProp { get => GetColor(_colorObjectProp); set => SetColor(_colorObjectProp, value); }
        public string FontObjectProp { get => (string)_fontObjectProp.Tag; set => SetFont(_fontObjectProp, value); }

        /// <summary>
        /// Resets the eight object colours together; the counter and object-property colours and
        /// fonts each have their own reset below, so one group can be restored without touching the
        /// others.
        /// </summary>
        public void DefaultColors()
        {
            ColorRegularObject = ColorTranslator.ToHtml(BIT_OptionsDialogPlugin.defaultNormalObjectColor);
            ColorAlarmObject = ColorTranslator.ToHtml(BIT_OptionsDialogPlugin.defaultAlarmObjectColor);
            ColorThermalObject = ColorTranslator.ToHtml(BIT_OptionsDialogPlugin.defaultThermalObjectColor);
            ColorThermalAlarmObject = ColorTranslator.ToHtml(BIT_OptionsDialogPlugin.defaultThermalAlarmColor);
            ColorObjectTrajectory = ColorTranslator.ToHtml(BIT_OptionsDialogPlugin.defaultObjectTrajectoryColor);
            ColorFireObject = ColorTranslator.ToHtml(BIT_OptionsDialogPlugin.defaultFireObjectColor);
            ColorSmokeObject = ColorTranslator.ToHtml(BIT_OptionsDialogPlugin.defaultSmokeObjectColor);
            ColorOutOfBounds = ColorTranslator.ToHtml(BIT_OptionsDialogPlugin.defaultOOBColor);
        }

        public void DefaultCounterColors()
        {
            ColorCounter = ColorTranslator.ToHtml(BIT_OptionsDialogPlugin.defaultCounterColor);
        }

        public void DefaultCounterFont()
        {
            FontCounter = EncodeFont(BIT_OptionsDialogPlugin.defaultCounterFont);
        }

        public void DefaultObjectPropertiesColors()
        {
            ColorObjectProp = ColorTranslator.ToHtml(BIT_OptionsDialogPlugin.defaultObjectPropertiesColor);
        }

        public void DefaultObjectPropertiesFont()
        {
            FontObjectProp = EncodeFont(BIT_OptionsDialogPlugin.defaultObjectPropertiesFont);
        }

        /// <summary>
        /// Spanning both columns keeps the label-cell and control-cell pairing of the later rows
        /// aligned.
        /// </summary>
        private CheckBox AddCheckBox(string text)
        {
            var checkBox = new CheckBox { Text = text, AutoSize = true };
            _table.Controls.Add(checkBox);
            _table.SetColumnSpan(checkBox, 2);
            return checkBox;
        }

        /// <summary>
        /// Minimum stays at the NumericUpDown default of 0, so the range is 0 to maximum.
        /// </summary>
        private NumericUpDown AddNumeric(string text, int maximum)
        {
            var numeric = new NumericUpDown { Maximum = maximum };
            _table.Controls.Add(new Label { Text = text, AutoSize = true });
            _table.Controls.Add(numeric);
            return numeric;
        }

        /// <summary>
        /// The fixed width gives colour buttons, which carry no text, a visible swatch; several
        /// buttons share one handler, which finds its button through sender.
        /// </summary>
        private Button AddButton(string text, EventHandler click)
        {
            var button = new Button { Width = 200 };
            button.Click += click;
            _table.Controls.Add(new Label { Text = text, AutoSize = true });
            _table.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// BackColor is the stored colour itself; there is no separate field to keep in step.
        /// </summary>
        private static string GetColor(Button button)
        {
            return ColorTranslator.ToHtml(button.BackColor);
        }

        private static void SetColor(Button button, string html)
        {
            button.BackColor = ColorTranslator.FromHtml(html);
        }

        /// <summary>
        /// Tag and Text must change together: the getter returns Tag, while FontButton_Click
        /// rebuilds the Font from Text. For example, '&amp;amp;' in Tag shows as '&amp;' on the
        /// button.
        /// </summary>
        private static void SetFont(Button button, string encodedFont)
        {
            button.Tag = encodedFont;
            button.Text = WebUtility.HtmlDecode(encodedFont);
        }

        /// <summary>
        /// FontConverter writes the font as a name, size and style string; HtmlEncode turns
        /// characters such as &amp;, &lt; and quotes into entities and leaves plain names
        /// unchanged.
        /// </summary>
        private static string EncodeFont(Font font)
        {
            return WebUtility.HtmlEncode(new FontConverter().ConvertToString(font));
        }

        /// <summary>
        /// The dialog starts on the current colour; Cancel leaves the button, and so the property,
        /// as it was.
        /// </summary>
        private void ColorButton_Click(object sender, EventArgs e)
        {
            var button = (Button)sender;
            using (var dialog = new ColorDialog { Color = button.BackColor })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    button.BackColor = dialog.Color;
            }
        }

        /// <summary>
        /// Parses the decoded Text back into a Font to preselect it in the dialog, then stores the
        /// chosen font, encoded again, through SetFont so that Tag and Text stay paired.
        /// </summary>
        private void FontButton_Click(object sender, EventArgs e)
        {
            var button = (Button)sender;
            using (var dialog = new FontDialog { Font = (Font)new FontConverter().ConvertFromString(button.Text) })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    SetFont(button, EncodeFont(dialog.Font));
            }
        }
    }
}
