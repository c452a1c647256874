namespace zeus.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PRINT_TYPE
        {
            get { return ((int)(this["PRINT_TYPE"])); }
            set { this["PRINT_TYPE"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MAIN_Curr_PresetSettingIndex
        {
            get { return ((int)(this["MAIN_Curr_PresetSettingIndex"])); }
            set { this["MAIN_Curr_PresetSettingIndex"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MAIN_SelectedImageKey
        {
            get { return ((string)(this["MAIN_SelectedImageKey"])); }
            set { this["MAIN_SelectedImageKey"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000-01-01")]
        public System.DateTime MAIN_LastScanDate
        {
            get { return ((System.DateTime)(this["MAIN_LastScanDate"])); }
            set { this["MAIN_LastScanDate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string MAIN_SIZE_LEFT_TOP_WIDTH_HEIGHT
        {
            get { return ((string)(this["MAIN_SIZE_LEFT_TOP_WIDTH_HEIGHT"])); }
            set { this["MAIN_SIZE_LEFT_TOP_WIDTH_HEIGHT"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MAIN_ThumbnailsSortMethod
        {
            get { return ((int)(this["MAIN_ThumbnailsSortMethod"])); }
            set { this["MAIN_ThumbnailsSortMethod"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OPEN_Directory
        {
            get { return ((string)(this["OPEN_Directory"])); }
            set { this["OPEN_Directory"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DIRECTORY_Remove_ShowDialog
        {
            get { return ((bool)(this["DIRECTORY_Remove_ShowDialog"])); }
            set { this["DIRECTORY_Remove_ShowDialog"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public ushort DIRECTORY_Remove_Method
        {
            get { return ((ushort)(this["DIRECTORY_Remove_Method"])); }
            set { this["DIRECTORY_Remove_Method"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100001")]
        public string AP_SETTING_FILE_VERSION
        {
            get { return ((string)(this["AP_SETTING_FILE_VERSION"])); }
            set { this["AP_SETTING_FILE_VERSION"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SETTING_SaveLocation
        {
            get { return ((string)(this["SETTING_SaveLocation"])); }
            set { this["SETTING_SaveLocation"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_GENERAL_Brightness
        {
            get { return ((int)(this["IP_GENERAL_Brightness"])); }
            set { this["IP_GENERAL_Brightness"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_GENERAL_Contrast
        {
            get { return ((int)(this["IP_GENERAL_Contrast"])); }
            set { this["IP_GENERAL_Contrast"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_GENERAL_Rotate
        {
            get { return ((int)(this["IP_GENERAL_Rotate"])); }
            set { this["IP_GENERAL_Rotate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_SmoothingStrength
        {
            get { return ((int)(this["IP_CLOTH_SmoothingStrength"])); }
            set { this["IP_CLOTH_SmoothingStrength"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_SmoothingPreserveDetail
        {
            get { return ((int)(this["IP_CLOTH_SmoothingPreserveDetail"])); }
            set { this["IP_CLOTH_SmoothingPreserveDetail"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter
        {
            get { return ((int)(this["IP_CLOTH_Filter"])); }
            set { this["IP_CLOTH_Filter"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_FilterIntensity
        {
            get { return ((int)(this["IP_CLOTH_FilterIntensity"])); }
            set { this["IP_CLOTH_FilterIntensity"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_00
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_00"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_00"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_01
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_01"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_01"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_02
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_02"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_02"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_03
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_03"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_03"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_04
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_04"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_04"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_10
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_10"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_10"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_11
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_11"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_11"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_12
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_12"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_12"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_13
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_13"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_13"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_14
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_14"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_14"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_20
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_20"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_20"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_21
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_21"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_21"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_22
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_22"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_22"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_23
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_23"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_23"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_24
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_24"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_24"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_30
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_30"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_30"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_31
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_31"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_31"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_32
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_32"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_32"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_33
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_33"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_33"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_34
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_34"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_34"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_40
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_40"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_40"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_41
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_41"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_41"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_42
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_42"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_42"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_43
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_43"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_43"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Weight_44
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Weight_44"])); }
            set { this["IP_CLOTH_Filter_Custom_Weight_44"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Input
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Input"])); }
            set { this["IP_CLOTH_Filter_Custom_Input"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int IP_CLOTH_Filter_Custom_Scale
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Scale"])); }
            set { this["IP_CLOTH_Filter_Custom_Scale"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_Custom_Offset
        {
            get { return ((int)(this["IP_CLOTH_Filter_Custom_Offset"])); }
            set { this["IP_CLOTH_Filter_Custom_Offset"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_USM_MASK
        {
            get { return ((int)(this["IP_CLOTH_Filter_USM_MASK"])); }
            set { this["IP_CLOTH_Filter_USM_MASK"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_USM_STRENGTH
        {
            get { return ((int)(this["IP_CLOTH_Filter_USM_STRENGTH"])); }
            set { this["IP_CLOTH_Filter_USM_STRENGTH"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_USM_DARK
        {
            get { return ((int)(this["IP_CLOTH_Filter_USM_DARK"])); }
            set { this["IP_CLOTH_Filter_USM_DARK"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_USM_THRESHOLD
        {
            get { return ((int)(this["IP_CLOTH_Filter_USM_THRESHOLD"])); }
            set { this["IP_CLOTH_Filter_USM_THRESHOLD"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_USM_LIGHT
        {
            get { return ((int)(this["IP_CLOTH_Filter_USM_LIGHT"])); }
            set { this["IP_CLOTH_Filter_USM_LIGHT"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_GB_MASK
        {
            get { return ((int)(this["IP_CLOTH_Filter_GB_MASK"])); }
            set { this["IP_CLOTH_Filter_GB_MASK"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_GB_STRENGTH
        {
            get { return ((int)(this["IP_CLOTH_Filter_GB_STRENGTH"])); }
            set { this["IP_CLOTH_Filter_GB_STRENGTH"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_CLOTH_Filter_GB_THRESHOLD
        {
            get { return ((int)(this["IP_CLOTH_Filter_GB_THRESHOLD"])); }
            set { this["IP_CLOTH_Filter_GB_THRESHOLD"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_BGREM_ENABLE
        {
            get { return ((int)(this["IP_BGREM_ENABLE"])); }
            set { this["IP_BGREM_ENABLE"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_BGREM_CLARITY
        {
            get { return ((int)(this["IP_BGREM_CLARITY"])); }
            set { this["IP_BGREM_CLARITY"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_BGREM_STRENGTH
        {
            get { return ((int)(this["IP_BGREM_STRENGTH"])); }
            set { this["IP_BGREM_STRENGTH"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_BGREM_RATIO
        {
            get { return ((int)(this["IP_BGREM_RATIO"])); }
            set { this["IP_BGREM_RATIO"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_BGREM_COLOR_0
        {
            get { return ((int)(this["IP_BGREM_COLOR_0"])); }
            set { this["IP_BGREM_COLOR_0"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_BGREM_COLOR_1
        {
            get { return ((int)(this["IP_BGREM_COLOR_1"])); }
            set { this["IP_BGREM_COLOR_1"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_BGREM_COLOR_2
        {
            get { return ((int)(this["IP_BGREM_COLOR_2"])); }
            set { this["IP_BGREM_COLOR_2"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IP_BGREM_COLOR_3
        {
            get { return ((int)(this["IP_BGREM_COLOR_3"])); }
            set { this["IP_BGREM_COLOR_3"] = value; }
        }
    }
}
