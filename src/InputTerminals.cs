using System.Collections.ObjectModel;


namespace Importer
{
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
