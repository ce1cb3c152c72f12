// Stand-in for the framework's API types: the converter and extender interfaces, events and errors.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DVDVideoSoft.Presets;
using DVDVideoSoft.Utils;

namespace DVDVideoSoft.AppFxApi
{
    public delegate void VoidIntDelegate(int value);
    public delegate void VoidStringDelegate(string value);

    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value) { Value = value; }
        public T Value { get; private set; }
    }

    public class ItemProcessedEventArgs : EventArgs
    {
        public ItemProcessedEventArgs(int index, object state) { Index = index; State = state; }
        public int Index { get; private set; }
        /// <summary>Null on success, else a BasicErrorInfo.</summary>
        public object State { get; private set; }
    }

    public class BasicErrorInfo
    {
        public BasicErrorInfo(Exception exc) { Exc = exc; }
        public Exception Exc { get; private set; }
    }

    public class ProgressState
    {
        public ProgressState(double value, bool isTotal) { Value = value; IsTotal = isTotal; }
        public double Value { get; private set; }
        public bool IsTotal { get; private set; }
    }

    public class InitException : Exception
    {
        public InitException(string message) : base(message) { }
    }

    public class ModuleMissingException : Exception
    {
        public ModuleMissingException(string message) : base(message) { }
    }

    public interface IAVConverter
    {
        event EventHandler<EventArgs<int>> ConversionStarted;
        event EventHandler BeforeConvert;
        event EventHandler<RunWorkerCompletedEventArgs> Complete;
        event EventHandler<ItemProcessedEventArgs> ItemProcessed;
        event EventHandler<EventArgs<int>> ProceedToNextItem;
        event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        void ClientIsReadyToReceiveNotifications(object sender, EventArgs e);
        void Init(string pk, bool trial);
        void SetTempPath(string path);
        void SetProperty(int id, int value);
        int GetProperty(int id);
        object GetCapability();
        void Open(string fileName);
        void Close();
        double Duration { get; }
        int FirstVideoTrackIndex { get; }
        int OriginalVideoWidth { get; }
        int OriginalVideoHeight { get; }
        double OriginalFrameRate { get; }
        object GetAudioTracks();
        IList<BasicErrorInfo> ErrorInfos { get; }
        void Convert(IList<ConversionItem> items, Preset preset, bool createPlaylist);
        void Cancel();
    }

    public interface ILocalizable
    {
        void SetCulture(string culture);
        void BeforeSetCulture();
        void AfterSetCulture();
        void OnSystemThemeChanged(bool visualStylesEnabled);
    }

    public interface ILocalizedFormList
    {
        void Add(ILocalizable form);
    }

    public interface IProgressDlg
    {
        void SetProgress(int value);
        void SetTotalProgress(int value);
        void RemoveLastProcessString();
        void AddProcessString(DVDVideoSoft.DialogForms.ProcessingString line, bool current);
        Color GetColor(DVDVideoSoft.DialogForms.ProgressColorKind kind);
    }

    public interface IMediaTagsWriter
    {
        void Init(string folder);
        bool Initialized { get; }
        void SetTempPath(string path);
        void Write(string fileName, TagsInfo tags);
    }

    public interface IMediaTagsReader
    {
        TagsInfo Read(string fileName);
    }

    /// <summary>A plug-in that extends the main window; DummyExtender is the one used when none is configured.</summary>
    public interface IAppExtender
    {
        void Init(Logger log, Form main, ILocalizedFormList forms, IPropsCache cache, AppProperties properties, string regKey);
        object DoAction(Defs.ACT action, object sender, object arg1, object arg2, object arg3);
        object Get(Defs.PN name);
        object Get(string name);
    }

    public class DummyExtender : IAppExtender
    {
        public void Init(Logger log, Form main, ILocalizedFormList forms, IPropsCache cache, AppProperties properties, string regKey) { }
        public object DoAction(Defs.ACT action, object sender, object arg1, object arg2, object arg3) { return null; }
        public object Get(Defs.PN name) { return null; }
        public object Get(string name) { return null; }
    }
}
