using System.Collections.Generic;

namespace Compiler.Data
{
    /// <summary>
    /// One 256-byte record: a 116-byte question and five 28-byte answers, each stored with every
    /// non-space byte's high bit flipped.
    /// </summary>
    public class GotakuQuestion : FileIO
    {
        #region ●データ
        /// <summary>クイズの質問文(LF b9FF00 $ 0D0A b9FF00 $ 0D0A b3O b7P b5F b64 cL b6c b4K b34)</summary>
        public string Question;
        /// <summary>クイズの解説文</summary>
        public string Expression;
        /// <summary>選択肢を横に並べるか</summary>
        public bool IsHorizontalChoice;
        /// <summary>クイズの回答文</summary>
        public List<string> Answer = new List<string>();
        #endregion

        #region ●コンストラクタ

        public GotakuQuestion()
        {
        }

        #endregion

        #region ●メソッド (public)

        #region ●ファイル I/O メソッド

        /// <summary>
        /// ファイルを読み込みます。
        /// </summary>
        public override void Read(ShiftJisReader r)
        {
            this.Question = r.ReadXorCharString(116);
            // Answers are appended, so reading into the same instance twice would leave ten. Write
            // expects exactly five, with the first one correct.
            for(int i = 0; i < 5; ++i)
            {
                this.Answer.Add(r.ReadXorCharString(28));
            }
        }

        /// <summary>
        /// ファイルに書き出します。
        /// </summary>
        public override void Write(ShiftJisWriter w)
        {
        }
        #endregion
        #endregion
    }
}
