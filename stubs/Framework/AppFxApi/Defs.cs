// Stand-in for the framework's property and action names.
namespace DVDVideoSoft.AppFxApi
{
    public static class Defs
    {
        public enum PN
        {
            AccelerateEncoding, AddInputFolderName, AllowMultipleInstances, AppPath, AvailableThemes,
            CheckTranscoderAvailability, Completed, CreateITunesPlaylist, CurrentCulture, CurrentTheme,
            DontShowSubscriptionExpiredMsg, EnableSounds, ExitAfterStartupProcessing, ForbidAccelerateEncodingOption,
            IsRelocatingControlsEnabled, ItemsToHide, LastCategoryIndex, LastPresetIndex, LogLevel, Logger,
            OutputFolder, RelocatedControls, SaveInInputFolder, ShutDown, StartupProcessingMode,
            TranscoderAvailability, TranscoderAvailableType, VersionStr, ShowPrerequisiteForm, RecentlyActivated,
            ProxyUserName, ProxyPassword, ProxyAddress, ProxyPort,
            SystemProxyUserName, SystemProxyPassword, SystemProxyAddress, SystemProxyPort,
        }

        public enum CommonPN { UseProxy }

        public enum ACT
        {
            AddItem, BeforeConfigurationChanged, BeforeConvert, CheckButtonsState, ConfigurationChanged, GetConverter,
            ItemsChanged, ModifyForm, ModifyOptionsForm, OnAllItemsComplete, OnAppThemeChanged, OnCreateConversionItems,
            OnCultureChanged, OnFinalCultureChanged, OnItemComplete, OnMainAction, OnPresetChanged, OnProcessingCancelled,
            OnShown, PostConvert, SaveState, SetProgressForm, UpdateSize,
        }
    }
}
