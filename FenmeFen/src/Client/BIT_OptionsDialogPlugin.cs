/*
 * Holds the plugin's client-side settings in static properties, loads them from the options-dialog
 * property store when the dialog plugin is constructed, and writes them back when it closes or is
 * finalized. The constructor first checks the OS version. Below 6.2 it posts an error message to
 * the client and stops; otherwise it loads the stored values and uses a default for any key that
 * is absent. GenerateUserControl copies the statics into a new BIT_OptionsUserControl, SaveChanges
 * copies the edited values back, and Close calls DumpProperties to persist them. Because the
 * settings are static, every instance and the rest of the plugin share one copy.
 */
using System;
using System.Drawing;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using VideoOS.Platform;



namespace FenmeFen.Client
{
    class BIT_OptionsDialogPlugin: OptionsDialogPlugin
    {
        /// <summary>
        /// Storage keys. A value saved under one of these is found again only through the same key
        /// text, so changing a key's text makes earlier saved settings read as absent and their
        /// defaults apply.
        /// </summary>
        private const string propEnabled="FenmeFen2.propEnabled";
        private const string propEnabledKeepAlive = "FenmeFen2.propEnabledKeepAlive";
        public const string propEnabledObjects = "FenmeFen2.propEnabledObjects";
        private const string propEnabledProperties = "FenmeFen2.propEnabledProperties";
        private const string propEnabledObjectTrajectory = "FenmeFen2.propEnabledObjectTrajectory";
        private const string propColorRegularObject = "FenmeFen2.propColorRegularObject";
        private const string propColorAlarmObject = "FenmeFen2.propColorAlarmObject";
        private const string propColorThermalObject = "FenmeFen2.propColorThermalObject";
        private const string propColorThermalAlarmObject = "FenmeFen2.propColorThermalAlarmObject";
        private const string propColorObjectTrace = "FenmeFen2.propColorObjectTrace";
        private const string propColorFireObject = "FenmeFen2.propColorFireObject";
        private const string propColorSmokeObject = "FenmeFen2.propColorSmokeObject";
        private const string propColorOOB = "FenmeFen2.propColorOOB";
        private const string propColorCounter = "FenmeFen2.propColorCounter";
        private const string propFontCounter = "FenmeFen2.propFontCounter";
        /// <summary>
        /// Keys for the two decimal settings. The max-objects key text reads propNofMaxObjects, and
        /// both DumpProperties and the constructor use that text.
        /// </summary>
        private readonly string propPercentage = "FenmeFen2.propPercentage";
        private readonly string propMaxNofObjects = "FenmeFen2.propNofMaxObjects";
        private const string propColorObjectProp = "FenmeFen2.propColorObjectProp";
        private const string propFontObjectProp = "FenmeFen2.propFontObjectProp";
        private const string propEnableNativeOverlays = "FenmeFen2.propNativeOverlaysProp";

        /// <summary>
        /// Editor control handed out by GenerateUserControl. SaveChanges reads from it, and Close,
        /// SaveChanges and the finalizer set it back to null.
        /// </summary>
        BIT_OptionsUserControl _userControl;
        /// <summary>
        /// Set only after the OS check passes. DumpProperties saves nothing while it is false, so
        /// an instance that stopped early never writes its unloaded statics over stored settings.
        /// </summary>
        private bool _propertiesLoaded;

        /// <summary>
        /// Current settings, kept static so that other code can read them without an instance. Each
        /// constructor run and each SaveChanges overwrites them for every reader.
        /// </summary>
        internal static bool EnablePlugin { get; set; }
        internal static bool EnableKeepAlive { get; set; }
        internal static bool EnableObjectClassification { get; set; }
        internal static bool EnableProperties { get; set; }
        internal static bool EnableNativeOverlays { get; set; }
        internal static bool EnableObjectTrajectory { get; set; }
        /// <summary>
        /// Colors are kept as HTML color text from ColorTranslator.ToHtml, and fonts as
        /// HTML-encoded FontConverter text. They are stored and handed to the control in that form.
        /// </summary>
        internal static string ColorRegularObject { get; set; }
        internal static string ColorAlarmObject { get; set; }
        internal static string ColorThermalObject { get; set; }
        internal static string ColorThermalAlarmObject { get; set; }
        internal static string ColorObjectTrace { get; set; }
        internal static string ColorSmokeObject { get; set; }
        internal static string ColorFireObject { get; set; }
        internal static string ColorOutOfBounds { get; set; }
        internal static string ColorCounter { get; set; }
        internal static string FontCounter { get; set; }
        public static Decimal ThresholdPercentage { get; private set; }
        public static Decimal MaxNofObjects { get; private set; }
        internal static string ColorObjectProperties { get; set; }
        internal static string FontObjectProperties { get; set; }
        /// <summary>
        /// Defaults used when no regular-object color has been stored. The constructor converts
        /// them to text, and the Font objects are created once for the type.
        /// </summary>
        internal static Color defaultAlarmObjectColor               =Color.Red;
        internal static Color defaultFireObjectColor                =Color.Tomato;
        internal static Color defaultNormalObjectColor              =Color.Wheat;
        internal static Color defaultObjectTrajectoryColor          =Color.Green;
        internal static Color defaultSmokeObjectColor               =Color.OrangeRed;
        internal static Color defaultThermalAlarmColor              =Color.Orange;
        internal static Color defaultThermalObjectColor             =Color.DarkOrange;
        internal static Color defaultOOBColor                       =Color.CornflowerBlue;
        internal static Font defaultCounterFont                     =new Font(FontFamily.GenericSansSerif,10,FontStyle.Regular);
        internal static Color defaultCounterColor                   =Color.LightGray;
        internal static Font defaultObjectPropertiesFont            = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular);
        internal static Color defaultObjectPropertiesColor          = Color.Black;


        /// <summary>
        /// Runs the OS check and then loads every setting. Booleans and decimals are each read from
        /// their own key with a per-key default; colors and fonts are handled together, depending
        /// on whether the regular-object color key exists.
        /// </summary>
        public BIT_OptionsDialogPlugin()
        {
            // Major plus Minor/10 gives a single number to compare. For example, version 6.1 gives
            // 6 + 1/10 = 6.1, which is below 6.2 and stops here, while 6.2 passes.
            Version osVersion = Environment.OSVersion.Version;

            // Do not enable the plugin on systems before Windows 8
            if ((osVersion.Major + (Convert.ToDouble(osVersion.Minor) / 10)) < 6.2)
            {
                SmartClientMessageData data = new SmartClientMessageData();
                // A fresh object gives this message an id of its own.
                data.MessageId = new object();
                data.Message = Name + " disabled - OS needs to be Windows 8 or above.";
                data.IsClosable = true;
                data.MessageType = SmartClientMessageDataType.Error;
                Message message = new Message(MessageId.SmartClient.SmartClientMessageCommand, data);
                VideoOS.Platform.EnvironmentManager.Instance.SendMessage(message);
                // Returning here leaves every setting at its type default (false, zero, null),
                // because none of the loads below run, and DumpProperties then saves nothing.
                return;
            }
            // Marked before loading, so the settings, even if only defaults, are written back by
            // DumpProperties later.
            _propertiesLoaded = true;

            // LoadProperties is skipped in offline mode, but the reads below still run, and any
            // key that reads null gets its default.
            if (!EnvironmentManager.Instance.SmartClientInOfflineMode)
            {
                LoadProperties(true);
            }
            try
            {
                // Each key is read in turn. A null value selects the default; otherwise Convert
                // parses the text, which for booleans must read True or False in any letter case.
                string propertyValue = GetProperty(propEnabled);
                if (propertyValue == null)
                {
                    EnablePlugin = true;
                }
                else
                {
                    EnablePlugin = Convert.ToBoolean(propertyValue);
                }
                propertyValue = GetProperty(propEnabledKeepAlive);
                if (propertyValue == null)
                {
                    EnableKeepAlive = true;
                }
                else
                {
                    EnableKeepAlive = Convert.ToBoolean(propertyValue);
                }
                // Object classification, properties and native overlays default to off, unlike the
                // plugin, keep-alive and trajectory switches, which default to on.
                propertyValue = GetProperty(propEnabledObjects);
                if (propertyValue == null)
                {
                    EnableObjectClassification = false;
                }
                else
                {
                    EnableObjectClassification = Convert.ToBoolean(propertyValue);
                }
                propertyValue = GetProperty(propEnabledObjectTrajectory);
                if (propertyValue == null)
                {
                    EnableObjectTrajectory = true;
                }
                else
                {
                    EnableObjectTrajectory = Convert.ToBoolean(propertyValue);
                }
                propertyValue = GetProperty(propEnabledProperties);
                if (propertyValue == null)
                {
                    EnableProperties = false;
                }
                else
                {
                    EnableProperties = Convert.ToBoolean(propertyValue);
                }
                propertyValue = GetProperty(propEnableNativeOverlays);
                if (propertyValue == null)
                {
                    EnableNativeOverlays = false;
                }
                else
                {
                    EnableNativeOverlays = Convert.ToBoolean(propertyValue);
                }
                // When these keys are absent, the defaults are 20 objects and 30 percent.
                propertyValue = GetProperty(propMaxNofObjects);
                if (propertyValue == null)
                {
                    MaxNofObjects = 20m;
                }
                else
                {
                    MaxNofObjects = Convert.ToDecimal(propertyValue);
                }
                propertyValue = GetProperty(propPercentage);
                if (propertyValue == null)
                {
                    ThresholdPercentage = 30m;
                }
                else
                {
                    ThresholdPercentage = Convert.ToDecimal(propertyValue);
                }
            }
            catch
            {
                // A parse failure at any key lands here and resets only these five settings. For
                // example, a stored keep-alive value of yes throws at the keep-alive parse;
                // EnablePlugin, already read as False, is set back to true, and the
                // classification, properties and overlay switches keep whatever value they held
                // before.
                EnablePlugin = true;
                EnableKeepAlive = true;
                EnableObjectTrajectory = true;
                MaxNofObjects = 20m;
                ThresholdPercentage = 30m;
            }
            // The regular-object color key alone decides whether all colors and fonts take
            // defaults or are all read from storage. An exception here is swallowed and leaves the
            // values assigned up to that point.
            try
            {

                if (GetProperty(propColorRegularObject) == null)
                {
                    ColorRegularObject = ColorTranslator.ToHtml(defaultNormalObjectColor);
                    ColorAlarmObject = ColorTranslator.ToHtml(defaultAlarmObjectColor);
                    ColorFireObject = ColorTranslator.ToHtml(defaultFireObjectColor);
                    ColorObjectTrace = ColorTranslator.ToHtml(defaultObjectTrajectoryColor);
                    ColorSmokeObject = ColorTranslator.ToHtml(defaultSmokeObjectColor);
                    ColorThermalAlarmObject = ColorTranslator.ToHtml(defaultThermalAlarmColor);
                    ColorThermalObject = ColorTranslator.ToHtml(defaultThermalObjectColor);
                    ColorOutOfBounds = ColorTranslator.ToHtml(defaultOOBColor);
                    ColorCounter = ColorTranslator.ToHtml(defaultCounterColor);
                    var fontConverter = new FontConverter();
                    // Fonts become FontConverter text, HTML-encoded, which is the same form the
                    // else branch reads back from storage.
                    FontCounter = System.Net.WebUtility.HtmlEncode(fontConverter.ConvertToString(defaultCounterFont));
                    ColorObjectProperties = ColorTranslator.ToHtml(defaultObjectPropertiesColor);
                    FontObjectProperties = System.Net.WebUtility.HtmlEncode(fontConverter.ConvertToString(defaultObjectPropertiesFont));
                }
                else
                {
                    // Keys other than the regular-object color are read without null checks, so a
                    // missing one leaves its property null.
                    ColorRegularObject = GetProperty(propColorRegularObject);
                    ColorAlarmObject = GetProperty(propColorAlarmObject);
                    ColorFireObject = GetProperty(propColorFireObject);
                    ColorObjectTrace = GetProperty(propColorObjectTrace);
                    ColorSmokeObject = GetProperty(propColorSmokeObject);
                    ColorThermalAlarmObject = GetProperty(propColorThermalAlarmObject);
                    ColorThermalObject = GetProperty(propColorThermalObject);
                    ColorOutOfBounds = GetProperty(propColorOOB);
                    ColorCounter = GetProperty(propColorCounter);
                    FontCounter = GetProperty(propFontCounter);
                    ColorObjectProperties = GetProperty(propColorObjectProp);
                    FontObjectProperties = GetProperty(propFontObjectProp);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Persists from the finalizer as well, so settings are written even if Close was never
        /// called. This runs on the garbage collector's finalizer thread, and only a failure inside
        /// SaveProperties is swallowed.
        /// </summary>
        ~BIT_OptionsDialogPlugin()
        {
            DumpProperties();
            _userControl = null;
        }

        /// <summary>
        /// Builds a fresh editor from the current static values on each call, replacing any earlier
        /// control reference.
        /// </summary>
        public override OptionsDialogUserControl GenerateUserControl()
        {
            _userControl = new BIT_OptionsUserControl();
            _userControl.EnablePlugin = EnablePlugin;
            _userControl.EnableKeepAlive = EnableKeepAlive;
            _userControl.EnableObjectClassification = EnableObjectClassification;
            _userControl.EnableProperties = EnableProperties;
            _userControl.EnableNativeOverlays = EnableNativeOverlays;
            _userControl.EnableObjectTrajectory = EnableObjectTrajectory;
            _userControl.ThresholdPercentage = ThresholdPercentage;
            _userControl.MaxNumberOfObjects = MaxNofObjects;

            // When the regular-object color is null, for example after the OS check stopped the
            // constructor before any color was loaded, the control fills in its own colors and
            // fonts instead of receiving nulls.
            if (ColorRegularObject == null)
            {
                _userControl.DefaultColors();
                _userControl.DefaultCounterColors();
                _userControl.DefaultCounterFont();
                _userControl.DefaultObjectPropertiesColors();
                _userControl.DefaultObjectPropertiesFont();
            }
            else
            {
                // Otherwise every color and font is passed on as held, including any that are
                // null.
                _userControl.ColorAlarmObject = ColorAlarmObject;
                _userControl.ColorFireObject =  ColorFireObject;
                _userControl.ColorObjectTrajectory = ColorObjectTrace;
                _userControl.ColorRegularObject = ColorRegularObject;
                _userControl.ColorSmokeObject = ColorSmokeObject;
                _userControl.ColorThermalAlarmObject = ColorThermalAlarmObject;
                _userControl.ColorThermalObject = ColorThermalObject;
                _userControl.ColorOutOfBounds = ColorOutOfBounds;
                _userControl.ColorCounter = ColorCounter;
                _userControl.FontCounter = FontCounter;
                _userControl.ColorObjectProp = ColorObjectProperties;
                _userControl.FontObjectProp = FontObjectProperties;
            }

            return _userControl;
        }

        public void Export(string xmlPath)
        {
        }
        /// <summary>
        /// Persists the current statics, including any copied in by SaveChanges, and then drops the
        /// control.
        /// </summary>
        public override void Close()
        {
            DumpProperties();
            _userControl = null;
        }

        /// <summary>
        /// Writes every setting back under its key and then saves, unless the constructor returned
        /// before loading them. Booleans and decimals are stored
        /// through ToString and read back with Convert, so both sides use the current culture.
        /// </summary>
        private void DumpProperties()
        {
            if (!_propertiesLoaded)
                return;
            SetProperty(propEnabled, EnablePlugin.ToString());
            SetProperty(propEnabledKeepAlive, EnableKeepAlive.ToString());
            SetProperty(propEnabledObjects, EnableObjectClassification.ToString());
            SetProperty(propEnabledProperties, EnableProperties.ToString());
            SetProperty(propEnableNativeOverlays, EnableNativeOverlays.ToString());
            SetProperty(propEnabledObjectTrajectory, EnableObjectTrajectory.ToString());
            SetProperty(propColorRegularObject, ColorRegularObject);
            SetProperty(propColorAlarmObject, ColorAlarmObject);
            SetProperty(propColorFireObject, ColorFireObject);
            SetProperty(propColorObjectTrace, ColorObjectTrace);
            SetProperty(propColorSmokeObject, ColorSmokeObject);
            SetProperty(propColorThermalAlarmObject, ColorThermalAlarmObject);
            SetProperty(propColorThermalObject, ColorThermalObject);
            SetProperty(propColorOOB, ColorOutOfBounds);
            SetProperty(propColorCounter, ColorCounter);
            SetProperty(propFontCounter, FontCounter);
            SetProperty(propPercentage, ThresholdPercentage.ToString());
            SetProperty(propMaxNofObjects, MaxNofObjects.ToString());
            SetProperty(propColorObjectProp, ColorObjectProperties);
            SetProperty(propFontObjectProp, FontObjectProperties);
            // Save errors are swallowed, so the save step never throws out of Close or the
            // finalizer. The SetProperty calls above are outside this guard.
            try
            {
                SaveProperties(true);
            }
            catch
            {

            }
        }

        #region implementations

        /// <summary>
        /// Returns the same fixed GUID on every call.
        /// </summary>
        public override Guid Id
        {
            get { return new Guid("36A69E0D-D7B2-423A-9384-5911C754CD25"); }
        }

        public override void Init()
        {
        }

        public override string Name
        {
            get { return "Ixdalin Enhanced Metadata Plugin"; }
        }

        /// <summary>
        /// Copies the edited values from the control into the statics without saving them;
        /// persistence waits for Close or finalization. Always returns true.
        /// </summary>
        public override bool SaveChanges()
        {
            if(_userControl != null)
            {
                EnablePlugin = _userControl.EnablePlugin;
                EnableKeepAlive = _userControl.EnableKeepAlive;
                EnableObjectClassification = _userControl.EnableObjectClassification;
                EnableProperties = _userControl.EnableProperties;
                EnableNativeOverlays = _userControl.EnableNativeOverlays;
                EnableObjectTrajectory = _userControl.EnableObjectTrajectory;
                ColorAlarmObject = _userControl.ColorAlarmObject;
                ColorFireObject = _userControl.ColorFireObject;
                ColorObjectTrace = _userControl.ColorObjectTrajectory;
                ColorRegularObject = _userControl.ColorRegularObject;
                ColorSmokeObject = _userControl.ColorSmokeObject;
                ColorThermalAlarmObject = _userControl.ColorThermalAlarmObject;
                ColorThermalObject = _userControl.ColorThermalObject;
                ColorOutOfBounds = _userControl.ColorOutOfBounds;
                ColorCounter = _userControl.ColorCounter;
                FontCounter = _userControl.FontCounter;
                ColorObjectProperties = _userControl.ColorObjectProp;
                FontObjectProperties = _userControl.FontObjectProp;
                ThresholdPercentage = _userControl.ThresholdPercentage;
                MaxNofObjects = _userControl.MaxNumberOfObjects;
            }
            // Cleared even when no control existed, so a second call before a new
            // GenerateUserControl changes nothing.
            _userControl = null;
            return true;
        }
        #endregion
    }
}
