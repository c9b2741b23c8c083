using System.ComponentModel;

namespace Office365Checker.model
{
    /// <summary>
    /// State of the report that is running. The collectors set Component and Elapsed from their
    /// worker thread; view_busy shows Component and MainWindow moves StatusBar_Progress with Elapsed.
    /// </summary>
    public class RunningReport : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _component = "";
        public string Component
        {
            get { return _component; }
            set { _component = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Component))); }
        }

        private double _elapsed;
        public double Elapsed
        {
            get { return _elapsed; }
            set { _elapsed = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Elapsed))); }
        }

        public int serviceCount { get; set; }
    }
}
