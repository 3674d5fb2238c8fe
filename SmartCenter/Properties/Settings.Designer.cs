namespace hp.SmartCenter.Properties
{
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Diagnostics;

    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)Synchronized(new Settings()));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [UserScopedSetting, DefaultSettingValue("2500"), DebuggerNonUserCode]
        public int CloseTimeBeforeKill
        {
            get
            {
                return (int)this["CloseTimeBeforeKill"];
            }
            set
            {
                this["CloseTimeBeforeKill"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("1000")]
        public int BatteryPollInterval
        {
            get
            {
                return (int)this["BatteryPollInterval"];
            }
            set
            {
                this["BatteryPollInterval"] = value;
            }
        }

        [UserScopedSetting, DefaultSettingValue("10000"), DebuggerNonUserCode]
        public int WindowHandleInitialWaitTime
        {
            get
            {
                return (int)this["WindowHandleInitialWaitTime"];
            }
            set
            {
                this["WindowHandleInitialWaitTime"] = value;
            }
        }

        [DebuggerNonUserCode, DefaultSettingValue("15000"), UserScopedSetting]
        public int ProcessLaunchKillTimeout
        {
            get
            {
                return (int)this["ProcessLaunchKillTimeout"];
            }
            set
            {
                this["ProcessLaunchKillTimeout"] = value;
            }
        }

        [UserScopedSetting, DefaultSettingValue("True"), DebuggerNonUserCode]
        public bool FirstClickShowsMagicMenu
        {
            get
            {
                return (bool)this["FirstClickShowsMagicMenu"];
            }
            set
            {
                this["FirstClickShowsMagicMenu"] = value;
            }
        }

        [DebuggerNonUserCode, DefaultSettingValue("False"), UserScopedSetting]
        public bool MagicMenuShowMiniApps
        {
            get
            {
                return (bool)this["MagicMenuShowMiniApps"];
            }
            set
            {
                this["MagicMenuShowMiniApps"] = value;
            }
        }

        [DebuggerNonUserCode, DefaultSettingValue("True"), UserScopedSetting]
        public bool GestureSupportEnabled
        {
            get
            {
                return (bool)this["GestureSupportEnabled"];
            }
            set
            {
                this["GestureSupportEnabled"] = value;
            }
        }

        [DebuggerNonUserCode, UserScopedSetting, DefaultSettingValue("True")]
        public bool IsManipulationEnabled
        {
            get
            {
                return (bool)this["IsManipulationEnabled"];
            }
            set
            {
                this["IsManipulationEnabled"] = value;
            }
        }

        [DefaultSettingValue("False"), DebuggerNonUserCode, UserScopedSetting]
        public bool ShowRotateControl
        {
            get
            {
                return (bool)this["ShowRotateControl"];
            }
            set
            {
                this["ShowRotateControl"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
        public bool ShowZoomControl
        {
            get
            {
                return (bool)this["ShowZoomControl"];
            }
            set
            {
                this["ShowZoomControl"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
        public bool IsAutoPhotoEditEnabled
        {
            get
            {
                return (bool)this["IsAutoPhotoEditEnabled"];
            }
            set
            {
                this["IsAutoPhotoEditEnabled"] = value;
            }
        }

        [DebuggerNonUserCode, DefaultSettingValue("False"), UserScopedSetting]
        public bool AllowRunningWithoutAeroAndDwm
        {
            get
            {
                return (bool)this["AllowRunningWithoutAeroAndDwm"];
            }
            set
            {
                this["AllowRunningWithoutAeroAndDwm"] = value;
            }
        }

        [DebuggerNonUserCode, UserScopedSetting, DefaultSettingValue("True")]
        public bool MagicMenuShowCreateSubmenu
        {
            get
            {
                return (bool)this["MagicMenuShowCreateSubmenu"];
            }
            set
            {
                this["MagicMenuShowCreateSubmenu"] = value;
            }
        }

        [DefaultSettingValue("True"), DebuggerNonUserCode, UserScopedSetting]
        public bool SmartletAlertsEnabled
        {
            get
            {
                return (bool)this["SmartletAlertsEnabled"];
            }
            set
            {
                this["SmartletAlertsEnabled"] = value;
            }
        }
    }
}
