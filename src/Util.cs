/*
 * Static helpers that coordinate the import startup check. A named event shared across processes
 * blocks or releases waiting code, and the other methods record results on ImportXmlParser.Parser
 * when it exists.
 */
using System.Threading;

namespace Importer
{
    /// <summary>
    /// 何かユーティリティを作る時のためのクラス
    /// </summary>
    public class Util
    {
        /// <summary>
        /// マルチプロセス排他制御用
        /// </summary>
        internal static EventWaitHandle eventwaithandle = new EventWaitHandle(false, EventResetMode.ManualReset, "VCImporter");

        /// <summary>
        /// 起動チェック処理再開用
        /// </summary>
        internal static void ReSetOmakaseWaithandle()
        {
            // After Reset, any process waiting on the "VCImporter" event blocks again until Set is
            // called.
            eventwaithandle.Reset();
        }

        /// <summary>
        /// 起動チェック通過後実行
        /// </summary>
        internal static void WriteStartImportInfo()
        {
            // Each method here skips the parser when CreateInstance has not run. The event below
            // is still set in that case.
            if (ImportXmlParser.Parser != null)
            {
                //エラーなし
                ImportXmlParser.Parser.ErrorType = string.Empty;
            }

            // 取り込み再開
            eventwaithandle.Set();
        }

        /// <summary>
        /// 取り込み中止ボタン選択後実行（未使用）
        /// </summary>
        internal static void WriteStopImportInfo()
        {
        }

        /// <summary>
        /// 起動チェックで中止した場合
        /// </summary>
        /// <param name="MESID">エラーの種類</param>
        internal static void WriteExceptionInfo(string MESID)
        {
            if (ImportXmlParser.Parser != null)
            {
                ImportXmlParser.Parser.ErrorType = MESID;
            }
        }

        /// <summary>
        /// 取り込み終了時に呼び出し
        /// </summary>
        internal static void FinishImporter()
        {
            if (ImportXmlParser.Parser != null)
            {
                // This flag makes WriteroutputFile leave out the importError element.
                ImportXmlParser.Parser.IsFinishImporter = true;
            }
        }
    }
}
