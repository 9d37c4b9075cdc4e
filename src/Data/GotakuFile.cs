/*
 * Loads a quiz from one of three formats into eight genre headers and one question list, and
 * writes it out as a branching script. The questions stay in genre order: genre i owns the
 * questionCnt entries that follow those of genres 0 to i-1. Write, GetGenreName and GetGenreIndex
 * all walk the list by these running counts. Read must be reached through FileIO.Read(string),
 * because the 5tx and genre-file branches read from FullPath instead of the reader. The form sets
 * timeOverCount, quizMode and unofficialXE between reading and writing, and only Write uses them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.Specialized;
using System.Text;

namespace Compiler.Data
{
    public class GotakuFile : FileIO
    {
        #region ●enum

        /// <summary>
        /// 読み込むファイルのタイプ
        /// </summary>
        public enum ReadFileType
        {
            /// <summary>６たく２形式のクイズファイル(*.5tq)</summary>
            GOTAKU_5TQ,
            /// <summary>５たく２のソースファイル(*.5tx)</summary>
            GOTAKU_5TX,
            /// <summary>６たく２・５たく２でのジャンルマスタファイル</summary>
            GOTAKU_QTN,
        }

        /// <summary>
        /// ５たく２のソースファイルのバージョン
        /// </summary>
        public enum GOTAKU_5TX_VERSION
        {
            /// <summary> 通常サードパーティソフト </summary>
            VERSION1,
            /// <summary> 擬音シナリオプレビュー機でないと読み込めないソフト </summary>
            VERSION2,
        }
        #endregion

        #region ●メンバ変数

        /// <summary>
        /// Second kept line of a genre file that marks it as version 2; any other text on that line
        /// means version 1.
        /// </summary>
        private const string V2 = "v2";
        /// <summary>読み込むファイルのタイプ</summary>
        private ReadFileType type = ReadFileType.GOTAKU_5TQ;
        /// <summary>５たく２のソースファイルのバージョン</summary>
        private GOTAKU_5TX_VERSION version = GOTAKU_5TX_VERSION.VERSION1;

        /// <summary>不正解時のゲームオーバーまでのカウント(0：なし、0.1秒単位)</summary>
        public int timeOverCount = 0;
        /// <summary>0：ランダム出題、 1：暗記モード</summary>
        public int quizMode = 0;
        /// <summary>UnofficialPy対応</summary>
        public bool unofficialXE = false;

        /// <summary>ジャンルジャンルファイル用リスト</summary>
        public List<GotakuHeader> listHeaders = new List<GotakuHeader>();

        /// <summary>クイズデータリスト</summary>
        public List<GotakuQuestion> quizDatas = new List<GotakuQuestion>();
        #endregion

        #region ●コンストラクタ

        //------------------------------------------------------------
        // コンストラクタ
        //------------------------------------------------------------
        public GotakuFile()
        {
        }

        //------------------------------------------------------------
        // コンストラクタ
        //------------------------------------------------------------
        public GotakuFile(ReadFileType readType)
        {
            // Chooses the branch Read takes; the parameterless constructor keeps the 5tq binary
            // format.
            this.type = readType;
        }
        #endregion

        #region ●メソッド (public)

        #region ●ファイル I/O メソッド

        /// <summary>
        /// ファイルを読み込みます。
        /// </summary>
        public override void Read(ShiftJisReader r)
        {
            // Each format branch leaves exactly eight headers, which Write and the genre lookups
            // index from 0 to 7.
            switch (this.type)
            {
                case ReadFileType.GOTAKU_5TQ:
                    {
                        // ５たく２(６たく２)
                        // ジャンルジャンルファイル用リスト作成
                        for (int i = 0; i < 8; i++)
                        {
                            // Each header is a 256-byte record and each question is also 256
                            // bytes: 116 for the text and 28 for each of five answers. All eight
                            // headers come first, then the questions of genre 0, genre 1 and so
                            // on, by each header's count.
                            GotakuHeader ghHeader = new GotakuHeader();
                            ghHeader.Read(r);
                            this.listHeaders.Add(ghHeader);
                        }

                        // ジャンルに応じてクイズ数分ループする
                        for (int i = 0; i < 8; i++)
                        {
                            for (int j = 0, m = this.listHeaders[i].questionCnt; j < m; j++)
                            {
                                GotakuQuestion quizData = new GotakuQuestion();
                                quizData.Read(r);
                                this.quizDatas.Add(quizData);
                            }
                        }
                    }
                    break;
                case ReadFileType.GOTAKU_5TX:
                    {
                        // ５タク２
                        List<string> readData = new List<string>(File.ReadAllLines(this.FullPath, Encoding.GetEncoding(932)));
                        // The first line must exactly match one of the two version headers,
                        // otherwise IOException is thrown. VERSION2 enables the @HC and @EE
                        // markers on question lines.
                        if (readData.Count <= 0)
                        {
                            throw new IOException();
                        }
                        else if (readData[0] == "5TX - Source file for 'GOTAKU' - 1.00")
                        {
                            this.version = GOTAKU_5TX_VERSION.VERSION1;
                        }
                        else if (readData[0] == "5TX - Source file for '5TQ2CW' - 2.00")
                        {
                            this.version = GOTAKU_5TX_VERSION.VERSION2;
                        }
                        else
                        {
                            throw new IOException();
                        }

                        // ジャンルジャンルファイル用リスト作成
                        for (int i = 0; i < 8; i++)
                        {
                            // Headers start with no name and a count of 0, so genres the file
                            // never reaches stay empty and Write skips them.
                            GotakuHeader ghHeader = new GotakuHeader();
                            this.listHeaders.Add(ghHeader);
                        }

                        int index = 1;
                        if (readData.Count <= index)
                        {
                            // A file that ends early is not an error; this return and the ones
                            // below keep whatever was read so far.
                            return;
                        }
                        if (this.isHankaku(readData[index]) && !readData[index].StartsWith("/"))
                        {
                            // プレイヤー記録ファイルを設定
                            index++;
                            if (readData.Count <= index)
                            {
                                return;
                            }
                            if (this.isHankaku(readData[index]) && !readData[index].StartsWith("/"))
                            {
                                string playerDataName = readData[index];
                                playerDataName = playerDataName.ToLower();

                                if (playerDataName.EndsWith(".5td") && playerDataName.Length <= 12)
                                {
                                    for (int i = 0; i < 8; i++)
                                    {
                                        this.listHeaders[i].playerFileName = playerDataName;
                                    }
                                }
                            }
                        }

                        // ジャンル名を取得
                        index++;
                        // Each genre block is a name line, a count line and six lines per
                        // question: the question followed by five answers.
                        for (int i = 0; i < 8; i++)
                        {
                            if (readData.Count <= index)
                            {
                                return;
                            }
                            this.listHeaders[i].genreName = readData[index];

                            index++;
                            if (readData.Count <= index)
                            {
                                return;
                            }
                            int questionCount = 0;
                            // A count that is not a positive integer gives the genre 0 questions
                            // and moves straight to the next name line, because such a block has
                            // no question lines.
                            if (int.TryParse(readData[index], out questionCount) && questionCount > 0)
                            {
                                this.listHeaders[i].questionCnt = (UInt16)questionCount;

                                index++;
                                for (int j = 0; j < questionCount; j++)
                                {
                                    // All six lines of a question must exist; an incomplete last
                                    // question and everything after it are not read, and the
                                    // genre's count becomes the number of questions read.
                                    if (readData.Count <= index + 5)
                                    {
                                        this.listHeaders[i].questionCnt = (UInt16)j;
                                        return;
                                    }
                                    GotakuQuestion quizData = new GotakuQuestion();

                                    string question = readData[index];
                                    // Markers are parsed only in version 2, with @HC first and @EE
                                    // second. For example, "@HC@EEWhy?@EQBecause" gives the
                                    // question "Why?", the explanation "Because" and side-by-side
                                    // choices.
                                    if (this.version != GOTAKU_5TX_VERSION.VERSION1)
                                    {
                                        if (question.StartsWith(GotakuCommandOption.HC))
                                        {
                                            question = question.Substring(GotakuCommandOption.HC.Length);
                                            quizData.IsHorizontalChoice = true;
                                        }
                                        if (question.StartsWith(GotakuCommandOption.EE))
                                        {
                                            question = question.Substring(GotakuCommandOption.EE.Length);
                                            // The rest of the line must contain exactly one @EQ;
                                            // zero or more than one rejects the whole file.
                                            string[] exKeyword = question.Split(new string[] { GotakuCommandOption.EQ }, System.StringSplitOptions.None);
                                            if (exKeyword.Length != 2)
                                            {
                                                throw new IOException();
                                            }
                                            quizData.Expression = exKeyword[1];
                                            question = exKeyword[0];
                                        }
                                    }
                                    quizData.Question = question;
                                    // Answer[0] is the correct answer: Write sends it to 正答 and
                                    // the other four to 誤答.
                                    quizData.Answer.Add(readData[index + 1]);
                                    quizData.Answer.Add(readData[index + 2]);
                                    quizData.Answer.Add(readData[index + 3]);
                                    quizData.Answer.Add(readData[index + 4]);
                                    quizData.Answer.Add(readData[index + 5]);
                                    this.quizDatas.Add(quizData);
                                    index += 6;
                                }
                            }
                            else
                            {
                                this.listHeaders[i].questionCnt = 0;
                                index++;
                            }
                        }
                    }
                    break;
                case ReadFileType.GOTAKU_QTN:
                    bool first = true;
                    for (int i = 0; i < 8; i++)
                    { 
                        GotakuHeader ghHeader = new GotakuHeader();
                        this.listHeaders.Add(ghHeader);
                    }
                    for (int i = 0; i < 8; i++)
                    {
                        this.listHeaders[i].questionCnt = 0;

                        // Drops the last character of the path and appends the genre number, so
                        // opening "quiz.qt3" reads "quiz.qt1" to "quiz.qt8". A missing file leaves
                        // that genre empty.
                        string genreFile = this.FullPath.Substring(0, this.FullPath.Length - 1) + (i + 1).ToString();
                        if (File.Exists(genreFile))
                        {
                            List<string> dataFromFile = new List<string>(File.ReadAllLines(genreFile, Encoding.GetEncoding(932)));
                            int count = dataFromFile.Count - 1;
                            // Lines starting with "/" are removed before anything is counted. The
                            // scan runs backwards so that each removal does not shift the indexes
                            // still to be visited.
                            for (int j = count; j >= 0; j--)
                            {
                                if (dataFromFile[j].StartsWith("/"))
                                {
                                    dataFromFile.RemoveAt(j);
                                }
                            }

                            UInt16 readCount = 0;
                            int index = 0;

                            // ジャンルを取得
                            if (dataFromFile.Count > index)
                            {
                                this.listHeaders[i].genreName = dataFromFile[index];
                                index++;

                                if (dataFromFile.Count > index)
                                {
                                    // The second kept line is always taken as the version line,
                                    // even when it is not "v2". The first genre file found sets
                                    // the version, and every later file present must match it or
                                    // IOException is thrown.
                                    GOTAKU_5TX_VERSION readVersion = dataFromFile[index] == V2 ? GOTAKU_5TX_VERSION.VERSION2 : GOTAKU_5TX_VERSION.VERSION1;
                                    if (first)
                                    {
                                        first = false;
                                        this.version = readVersion;
                                    }
                                    else if (this.version != readVersion)
                                    {
                                        throw new IOException();
                                    }
                                    index++;

                                    // Questions here take seven lines, the seventh being an
                                    // explanation. At least six lines must remain for a question
                                    // to be read, and in version 1 the seventh line is still
                                    // skipped.
                                    for (; dataFromFile.Count > index; index += 7)
                                    {
                                        if (dataFromFile.Count <= index + 5)
                                        {
                                            break;
                                        }
                                        GotakuQuestion quizData = new GotakuQuestion();
                                        string question = dataFromFile[index];
                                        if (this.version != GOTAKU_5TX_VERSION.VERSION1)
                                        {
                                            if (question.StartsWith(GotakuCommandOption.HC))
                                            {
                                                question = question.Substring(GotakuCommandOption.HC.Length);
                                                quizData.IsHorizontalChoice = true;
                                            }
                                            // When the seventh line is missing at the end of the
                                            // file, Expression stays null.
                                            if (dataFromFile.Count > index + 6)
                                            {
                                                quizData.Expression = dataFromFile[index + 6];
                                            }
                                        }
                                        quizData.Question = question;
                                        quizData.Answer.Add(dataFromFile[index + 1]);
                                        quizData.Answer.Add(dataFromFile[index + 2]);
                                        quizData.Answer.Add(dataFromFile[index + 3]);
                                        quizData.Answer.Add(dataFromFile[index + 4]);
                                        quizData.Answer.Add(dataFromFile[index + 5]);
                                        this.quizDatas.Add(quizData);
                                        readCount++;
                                    }
                                    // The header count is the number of questions actually read,
                                    // which keeps the genre-order rule that Write depends on.
                                    this.listHeaders[i].questionCnt = readCount;
                                }
                            }
                        }
                    }
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// ファイルに書き出します。
        /// </summary>
        public override void Write(ShiftJisWriter w)
        {
            // Builds the whole script as a list of lines. 到着 goes to ジャンル選択, which does losegossip
            // for all eight ＿5tq2cwx2-n markers. It then offers one choice per genre that has
            // questions; each choice does getgossip on that genre's marker and goes to 分岐. 分岐
            // tests the markers and goes to a genre section.
            StringCollection lines = new StringCollection();
            lines.Add("start \"到着\"");
            lines.Add("\tgostart \"ジャンル選択\"");
            lines.Add("");

            // ID割り振りのメイン
            lines.Add("start \"ジャンル選択\"");
            // validHeaderList maps each listed genre to its header index, because empty genres are
            // left out. genreList holds their names in the same order.
            List<int> validHeaderList = new List<int>();
            List<string> genreList = new List<string>();
            for(int i = 0; i < 8; i++)
            {
                lines.Add("\tlosegossip \"＿5tq2cwx2-" + i.ToString() + "\"");
                if (this.listHeaders[i].questionCnt > 0)
                {
                    // 問題があるジャンルはジャンル選択をさせる
                    validHeaderList.Add(i);
                    genreList.Add(this.listHeaders[i].genreName);
                }
            }

            // With only one genre the menu is left out, and 分岐 goes straight to that genre.
            if (genreList.Count == 1)
            {
                // ジャンルが1つしかない場合はスキップ
                lines.Add("\tgostart \"分岐\"");
            }
            else
            {
                // The UnofficialPy form of msg adds an empty string after the text and "0, false"
                // at the end.
                if (this.unofficialXE)
                {
                    lines.Add("\tmsg none, \"ジャンルを選択してください\", \"\", 2, true, false, false, false, 0, false");
                }
                else
                {
                    lines.Add("\tmsg none, \"ジャンルを選択してください\", 2, true, false, false, false");
                }

                for (int i = 0; i < genreList.Count; i++)
                {
                    if(i == 0)
                    {
                        // Each choice label shows the name and the count, for example "歴史(12)".
                        lines.Add("\tif \"" + genreList[i] + "(" + this.listHeaders[validHeaderList[i]].questionCnt.ToString() + ")\"");
                    }
                    else
                    {
                        lines.Add("\telif \"" + genreList[i] + "(" + this.listHeaders[validHeaderList[i]].questionCnt.ToString() + ")\"");
                    }
                    lines.Add("\t\tgetgossip \"＿5tq2cwx2-" + validHeaderList[i].ToString() + "\"");
                    lines.Add("\t\tgostart \"分岐\"");
                }
                lines.Add("\tfi");

            }

            // いわゆるgotoの多段boolifになってるとこ
            lines.Add("");
            lines.Add("start \"分岐\"");
            if (genreList.Count == 1)
            {
                // ジャンルが1つしかない場合はスキップ
                lines.Add("\tgostart \"" + genreList[0] + "\"");
            }
            else
            {
                // Builds a nested chain. For each genre except the last, a brgossip on its marker
                // is followed by "if true" going to that genre and "elif false" holding the next
                // test, one tab deeper. The last genre sits in the innermost elif. With genres A,
                // B and C this gives brgossip 0, if true A, elif false, then brgossip 1, if true
                // B, elif false C.
                string preTab = "\t";

                List<string> endLines = new List<string>();

                for (int i = 1; i < genreList.Count; i++)
                {
                    lines.Add(preTab + "brgossip \"＿5tq2cwx2-" + validHeaderList[i - 1].ToString() + "\"");
                    lines.Add(preTab + "if true");
                    lines.Add("\t" + preTab + "gostart \"" + genreList[i - 1] + "\"");
                    lines.Add(preTab + "elif false");
                    if (genreList.Count == i + 1)
                    {
                        lines.Add("\t" + preTab + "gostart \"" + genreList[i] + "\"");
                    }

                    endLines.Add(preTab + "fi");
                    preTab = "\t" + preTab;
                }

                // The fi lines are collected from outermost to innermost and then reversed, so
                // each one closes its if at the matching indentation.
                endLines.Reverse();
                lines.AddRange(endLines.ToArray());
            }

            // Only random mode (0) gets the result sections, because memorization mode never jumps
            // to them.
            if (quizMode == 0)
            {
                // 暗記モード以外
                lines.Add("");
                lines.Add("start \"正答\"");
                lines.Add("\tmsg none, \"正解！\", \"\", 1, true, false, false, false, 0, false");
                lines.Add("\tgostart \"分岐\"");
                lines.Add("");
                lines.Add("start \"誤答\"");
                lines.Add("\tmsg none, \"間違い(TT\", \"\", 1, true, false, false, false, 0, false");
                lines.Add("\tgostart \"分岐\"");
                // The タイムオーバー section is written only when a limit is set, which matches the
                // questions that name it.
                if (this.timeOverCount != 0)
                {
                    lines.Add("");
                    lines.Add("start \"タイムオーバー\"");
                    lines.Add("\tmsg none, \"タイムオーバー！\", \"\", 1, true, false, false, false, 0, false");
                    lines.Add("\tgostart \"分岐\"");
                }
            }

            // quizCount walks quizDatas across all genres in order, which relies on each genre's
            // questions directly following those of the previous genre.
            int quizCount = 0;
            for (int i = 0; i < 8; i++)
            {
                if (listHeaders[i].questionCnt != 0)
                {
                    lines.Add("");
                    lines.Add("start \"" + listHeaders[i].genreName + "\"");
                    if (this.quizMode == 0)
                    {
                        // 暗記モード以外
                        lines.Add("\tbrrandomm");
                        // After brrandomm, each question gets one if or elif arm. The arm shows
                        // the question with the timer value and then branches on the five answers:
                        // the first goes to 正答 and the rest to 誤答.
                        for (int j = 1; j <= listHeaders[i].questionCnt; j++)
                        {
                            if(j == 1)
                            {
                                lines.Add("\tif");
                            }
                            else
                            {
                                lines.Add("\telif");
                            }
                            lines.Add("\t\tmsg none, @");
                            lines.Add("\t\t" + quizDatas[quizCount].Question);
                            if (this.timeOverCount != 0)
                            {
                                // timeOverCount goes in unchanged, in the 0.1-second units the
                                // form's label gives, so 50 means 5 seconds.
                                lines.Add("\t\t@, \"タイムオーバー\", 1, true, false, false, true, " + this.timeOverCount.ToString() + ", false");
                            }
                            else
                            {
                                lines.Add("\t\t@, \"\", 1, true, false, false, true, 0, false");
                            }
                            lines.Add("\t\tif \"" + quizDatas[quizCount].Answer[0] + "\"");
                            lines.Add("\t\t\tgostart \"正答\"");
                            for (int k = 1; k < 5; k++)
                            {
                                lines.Add("\t\telif \"" + quizDatas[quizCount].Answer[k] + "\"");
                                lines.Add("\t\t\tgostart \"誤答\"");
                            }
                            lines.Add("\t\tfi");
                            ++quizCount;
                        }
                        lines.Add("\tfi");
                    }
                    else
                    {
                        // Memorization mode lists every question in order, each msg followed by
                        // sif with only the correct answer, and then returns to ジャンル選択.
                        for (int j = 1; j <= listHeaders[i].questionCnt; j++)
                        {
                            lines.Add("\tmsg none, @");
                            lines.Add("\t" + quizDatas[quizCount].Question);
                            if (this.unofficialXE)
                            {
                                lines.Add("\t@, \"\", 1, true, false, false, false, 0, false");
                            }
                            else
                            {
                                lines.Add("\t@, 1, true, false, false, false");
                            }
                            lines.Add("\tsif \"" + quizDatas[quizCount].Answer[0] + "\"");
                            ++quizCount;
                        }
                        lines.Add("\tgostart \"ジャンル選択\"");
                    }
                }
            }
            w.Write(lines);
        }
        #endregion
        #endregion

        #region ●メソッド (private)
        /// <summary>
        /// 半角かどうかを確認する
        /// </summary>
        /// <param name="str">
        /// 確認する文字列
        /// </param>
        /// <returns>
        /// 半角か
        /// </returns>
        private bool isHankaku(string str)
        {
            // Compares the code page 932 byte count with the character count; they are equal only
            // when every character is single-byte. So "a.5td" passes, and any character that takes
            // 2 bytes fails.
            return Encoding.GetEncoding(932).GetByteCount(str) == str.Length;
        }
        #endregion

        #region ●メソッド （面倒だから指定してるクイズから取得）
        /// <summary>
        /// Walks the running totals of the eight counts. With counts 3, 0 and 2 and the rest 0,
        /// index 4 passes totals 3 and 3 and stops at 5, giving genre 2's name. An index past the
        /// total gives an empty string.
        /// </summary>
        public string GetGenreName(int quizIndex)
        {
            int count = 0;
            for (int i = 0; i < 8; i++)
            {
                count += this.listHeaders[i].questionCnt;
                if (count > quizIndex)
                {
                    return this.listHeaders[i].genreName;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Uses the same walk but returns the position inside the genre: index 4 with counts 3, 0
        /// and 2 gives 4 - 3 = 1. An index past the total gives -1.
        /// </summary>
        public int GetGenreIndex(int quizIndex)
        {
            int count = 0;
            int preCount = 0;
            for (int i = 0; i < 8; i++)
            {
                preCount = count;
                count += this.listHeaders[i].questionCnt;
                if (count > quizIndex)
                {
                    return quizIndex - preCount;
                }
            }
            return -1;
        }
        #endregion
    }
}
