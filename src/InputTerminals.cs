using System;
using System.Collections.ObjectModel;


namespace Importer
{
    /// <summary>
    /// An input terminal of the analog capture device, as the input combo box shows it
    /// </summary>
    public class InputTerminal : System.ComponentModel.INotifyPropertyChanged
    {
        private string _name;
        private int _index;

        /// <summary>
        /// Raised when a property changes
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged
        /// </summary>
        /// <param name="info">name of the changed property</param>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Label shown for the input
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The device's index of the input
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                NotifyPropertyChanged("Index");
            }
        }
    }

    /// <summary>
    /// 入力選択肢のコレクション用のクラス
    /// </summary>
    public class InputTerminals : ObservableCollection<InputTerminal>
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public InputTerminals() : base() { }
    }
}
