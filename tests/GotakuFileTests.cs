/*
 * Runs GotakuFile from reading to writing on files built in a per-test temporary folder. Tests
 * write 5tq binaries, version 1 and 2 5tx texts, or sets of qt genre files, and read them with the
 * matching ReadFileType. They check the genre headers and the questions, then set the mode, time
 * limit and unofficial-option fields and check the script lines in the .cwx output. The Write
 * helper reads that output back through ShiftJisReader, so those checks also depend on the reader
 * and writer pair tested at the end.
 */
using Compiler.Data;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Compiler.Tests
{
    /// <summary>
    /// 各形式の読み込みから .cwx の書き出しまで、プログラムと同じ順に GotakuFile を通すテスト
    /// </summary>
    public class GotakuFileTests : IDisposable
    {
        #region ●準備

        /// <summary>
        /// The 5tx header line selects the version: only V2 makes the reader parse @ options in
        /// question lines, and an unknown header makes Read throw IOException.
        /// </summary>
        private const string V1 = "5TX - Source file for 'GOTAKU' - 1.00";
        private const string V2 = "5TX - Source file for '5TQ2CW' - 2.00";
        private static readonly Encoding sjis = Encoding.GetEncoding(932);
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own random folder,
        /// created in the constructor and deleted recursively in Dispose.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public GotakuFileTests()
        {
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        /// <summary>Shift-JIS のテキストファイルを作る</summary>
        private string Text(string name, params string[] lines)
        {
            string path = Path.Combine(this.folder, name);
            File.WriteAllLines(path, lines, sjis);
            return path;
        }

        /// <summary>ヘッダと空行二つに続けてジャンルを並べた、バージョン1の 5tx を作る</summary>
        private string Source(string name, params IEnumerable<string>[] genres)
        {
            return this.Text(name, new[] { V1, "", "" }.Concat(genres.SelectMany(g => g)).ToArray());
        }

        /// <summary>5tx のジャンル一つ分（名前、問題数、問題ごとに問題文と五つの回答）</summary>
        private static IEnumerable<string> Genre(string name, int count)
        {
            yield return name;
            yield return count.ToString();
            // Each question takes six lines, so a genre of n questions is 2 + 6n lines; answer 0
            // of each question is the one the .cwx checks treat as correct.
            for (int i = 1; i <= count; i++)
            {
                yield return name + "問" + i;
                for (int k = 0; k < 5; k++)
                {
                    yield return name + "答" + i + "-" + k;
                }
            }
        }

        private static GotakuFile Read(GotakuFile.ReadFileType type, string path)
        {
            GotakuFile quiz = new GotakuFile(type);
            quiz.Read(path);
            return quiz;
        }

        /// <summary>オプションを設定して .cwx を書き出し、その行を読み戻す</summary>
        private List<string> Write(GotakuFile quiz, int quizMode, int timeOverCount, bool unofficialXE)
        {
            // The fields are set before every Write, so one quiz that has been read can be written
            // again with other options; each call overwrites out.cwx.
            quiz.quizMode = quizMode;
            quiz.timeOverCount = timeOverCount;
            quiz.unofficialXE = unofficialXE;
            string path = Path.Combine(this.folder, "out.cwx");
            quiz.Write(path);
            using (ShiftJisReader r = new ShiftJisReader(File.OpenRead(path)))
            {
                // Only the first string collection in the file is read back, and the assertions
                // look at those lines.
                return r.ReadStringCollection().Cast<string>().ToList();
            }
        }

        /// <summary>空白で埋めた 5tq のフィールド（問題と回答は flip に 0x80 を渡して空白以外の上位ビットを反転する）</summary>
        private static void Field(BinaryWriter w, string text, int size, int flip)
        {
            byte[] field = Enumerable.Repeat((byte)' ', size).ToArray();
            byte[] bytes = sjis.GetBytes(text);
            for (int i = 0; i < bytes.Length; i++)
            {
                // Spaces stay unflipped, both as padding and inside text, which the "A B" question
                // relies on; other bytes are XORed with flip, so a flip of 0 writes plain
                // Shift-JIS.
                field[i] = bytes[i] == ' ' ? bytes[i] : (byte)(bytes[i] ^ flip);
            }
            w.Write(field);
        }

        #endregion
        #region ●読み込み

        [Fact]
        public void Read5tqDecodesQuestionsInGenreOrder()
        {
            string path = Path.Combine(this.folder, "set.5tq");
            // Eight genre headers come first, one per slot, then every question in slot order:
            // slot 0 has one question, slot 2 has two, and the rest have zero.
            string[] names = { "科学", "", "歴史", "", "", "", "", "" };
            ushort[] counts = { 1, 0, 2, 0, 0, 0, 0, 0 };
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                for (int i = 0; i < 8; i++)
                {
                    // Each header is 16+2+2+2+12+8+214 = 256 bytes, and the question count is its
                    // second unsigned 16-bit value.
                    Field(w, names[i], 16, 0);
                    w.Write((ushort)0);
                    w.Write(counts[i]);
                    w.Write((ushort)0);
                    Field(w, "player.5td", 12, 0);
                    Field(w, "5TQ", 8, 0);
                    w.Write(new byte[214]);
                }
                // Each question record is a 116-byte question and five 28-byte answers, 116 + 5×28
                // = 256 bytes, all flipped with 0x80.
                foreach (string q in new[] { "水の化学式は？", "A B", "鎌倉幕府は？" })
                {
                    Field(w, q, 116, 0x80);
                    for (int k = 0; k < 5; k++)
                    {
                        Field(w, q + k, 28, 0x80);
                    }
                }
            }

            GotakuFile quiz = Read(GotakuFile.ReadFileType.GOTAKU_5TQ, path);

            // Genre names come back with their space padding, hence TrimEnd, while questions and
            // answers are expected without padding and with the inner space of "A B" kept.
            Assert.Equal(counts, quiz.listHeaders.Select(h => h.questionCnt));
            Assert.Equal("歴史", quiz.listHeaders[2].genreName.TrimEnd());
            Assert.Equal(new[] { "水の化学式は？", "A B", "鎌倉幕府は？" }, quiz.quizDatas.Select(q => q.Question));
            Assert.Equal(new[] { "A B0", "A B1", "A B2", "A B3", "A B4" }, quiz.quizDatas[1].Answer);
            Assert.Equal("鎌倉幕府は？4", quiz.quizDatas[2].Answer[4]);
        }

        [Fact]
        public void Read5txTakesOptionsOnlyInVersion2()
        {
            string line = "@HC@EE何色？@EQ空の色";
            // After the header come an empty line, the player file name, the genre name, a count
            // of 1, the question line and its five answers.
            string[] body = { "", "PLAYER.5TD", "色", "1", line, "青", "赤", "黄", "緑", "白" };

            GotakuFile v2 = Read(GotakuFile.ReadFileType.GOTAKU_5TX, this.Text("v2.5tx", new[] { V2 }.Concat(body).ToArray()));
            // In version 2 the player file name is stored lowercased in the last of the eight
            // headers; @HC sets horizontal choice, @EE starts the question and @EQ the
            // explanation.
            Assert.Equal("player.5td", v2.listHeaders[7].playerFileName);
            Assert.True(v2.quizDatas[0].IsHorizontalChoice);
            Assert.Equal("何色？", v2.quizDatas[0].Question);
            Assert.Equal("空の色", v2.quizDatas[0].Expression);
            Assert.Equal(new[] { "青", "赤", "黄", "緑", "白" }, v2.quizDatas[0].Answer);

            GotakuFile v1 = Read(GotakuFile.ReadFileType.GOTAKU_5TX, this.Text("v1.5tx", new[] { V1 }.Concat(body).ToArray()));
            Assert.False(v1.quizDatas[0].IsHorizontalChoice);
            Assert.Equal(line, v1.quizDatas[0].Question);

            string wrongHeader = this.Text("bad.5tx", new[] { "5TX" }.Concat(body).ToArray());
            Assert.Throws<IOException>(() => Read(GotakuFile.ReadFileType.GOTAKU_5TX, wrongHeader));
            // A version 2 question line with @EE but no @EQ is rejected.
            body[4] = "@EE何色？";
            string noEq = this.Text("noeq.5tx", new[] { V2 }.Concat(body).ToArray());
            Assert.Throws<IOException>(() => Read(GotakuFile.ReadFileType.GOTAKU_5TX, noEq));
        }

        [Fact]
        public void Read5txThatEndsInsideAQuestionCountsWhatWasRead()
        {
            // 三問目は問題文と回答二つで終わる
            string source = this.Source("short.5tx", Genre("科学", 3).Take(2 + 6 * 2 + 3));

            GotakuFile quiz = Read(GotakuFile.ReadFileType.GOTAKU_5TX, source);

            // The cut-off third question is dropped and the header count falls from 3 to 2 to
            // match, so the writer emits only the two complete questions.
            Assert.Equal(2, quiz.quizDatas.Count);
            Assert.Equal(2, quiz.listHeaders[0].questionCnt);
            List<string> lines = this.Write(quiz, 1, 0, false);
            Assert.Equal(new[] { "\tsif \"科学答1-0\"", "\tsif \"科学答2-0\"" }, lines.Where(l => l.StartsWith("\tsif")));
        }

        [Fact]
        public void ReadQtnReadsEveryGenreFileOfTheSet()
        {
            // Each qt file holds one genre: its name, the "v2" line, then per question its text,
            // five answers and an explanation; the "/" line is skipped, and a file may end before
            // its last explanation.
            this.Text("set.qt1", "歴史", "v2", "/ メモ", "@HC問1", "a", "b", "c", "d", "e", "解説1", "問2", "a", "b", "c", "d", "e");
            string qt3 = this.Text("set.qt3", "地理", "v2", "問3", "f", "g", "h", "i", "j", "解説3");

            // Reading the qt3 path also loads qt1 from the same set, each file filling the slot
            // its number gives; the missing qt2 leaves slot 1 at zero.
            GotakuFile quiz = Read(GotakuFile.ReadFileType.GOTAKU_QTN, qt3);

            Assert.Equal(new ushort[] { 2, 0, 1, 0, 0, 0, 0, 0 }, quiz.listHeaders.Select(h => h.questionCnt));
            Assert.Equal("地理", quiz.listHeaders[2].genreName);
            Assert.Equal(new[] { "問1", "問2", "問3" }, quiz.quizDatas.Select(q => q.Question));
            // The second question ends its file with no explanation line, so its Expression is
            // null.
            Assert.Equal(new[] { "解説1", null, "解説3" }, quiz.quizDatas.Select(q => q.Expression));
            Assert.True(quiz.quizDatas[0].IsHorizontalChoice);
            Assert.Equal("j", quiz.quizDatas[2].Answer[4]);

            this.Text("mix.qt1", "歴史", "v2", "問1", "a", "b", "c", "d", "e", "解説1");
            // The files of this set disagree on their second line ("v2" against empty), and Read
            // rejects the set with IOException.
            string mixed = this.Text("mix.qt2", "地理", "", "問2", "a", "b", "c", "d", "e");
            Assert.Throws<IOException>(() => Read(GotakuFile.ReadFileType.GOTAKU_QTN, mixed));
        }

        #endregion
        #region ●書き出し

        [Fact]
        public void WriteMemorisationModeWithOneGenreSkipsTheMenu()
        {
            GotakuFile quiz = Read(GotakuFile.ReadFileType.GOTAKU_5TX, this.Source("one.5tx", Genre("科学", 1)));

            // Mode 1 with no time limit: with one genre, selection jumps straight to the branch
            // and the branch straight to the genre, with no menu message. The question lists
            // answer 0 under sif and returns to selection; \tlosegossip lines are filtered so the
            // rest sit at fixed positions.
            List<string> standard = this.Write(quiz, 1, 0, false);
            Assert.Equal(new[] { "start \"ジャンル選択\"", "\tgostart \"分岐\"" }, standard.Where(l => !l.StartsWith("\tlosegossip")).Skip(3).Take(2));
            Assert.DoesNotContain(standard, l => l.StartsWith("\tmsg none, \"ジャンル"));
            Assert.Equal(new[] { "start \"分岐\"", "\tgostart \"科学\"" }, standard.SkipWhile(l => l != "start \"分岐\"").Take(2));
            Assert.Equal(
                new[] { "start \"科学\"", "\tmsg none, @", "\t科学問1", "\t@, 1, true, false, false, false", "\tsif \"科学答1-0\"", "\tgostart \"ジャンル選択\"" },
                standard.SkipWhile(l => l != "start \"科学\""));

            // With unofficialXE the question line gains a time-over scene name and a limit; a
            // limit of 0 gives an empty name and 0.
            List<string> unofficial = this.Write(quiz, 1, 0, true);
            Assert.Contains("\t@, \"\", 1, true, false, false, false, 0, false", unofficial);
        }

        [Fact]
        public void WriteRandomModeWithTimeLimit()
        {
            GotakuFile quiz = Read(GotakuFile.ReadFileType.GOTAKU_5TX, this.Source("random.5tx", Genre("科学", 2)));

            // Mode 0 with a limit of 150: the genre branches at random into one if/elif arm per
            // question, and each question line names タイムオーバー with 150. Answer 0 goes to 正答 and
            // answer 1 to 誤答, and all three result scenes return to 分岐 on their third line.
            List<string> lines = this.Write(quiz, 0, 150, true);

            List<string> genre = lines.SkipWhile(l => l != "start \"科学\"").ToList();
            Assert.Equal("\tbrrandomm", genre[1]);
            Assert.Equal(new[] { "\tif", "\telif", "\tfi" }, genre.Where(l => l == "\tif" || l == "\telif" || l == "\tfi"));
            Assert.Equal(2, genre.Count(l => l == "\t\t@, \"タイムオーバー\", 1, true, false, false, true, 150, false"));
            Assert.Equal(new[] { "\t\tif \"科学答2-0\"", "\t\t\tgostart \"正答\"", "\t\telif \"科学答2-1\"", "\t\t\tgostart \"誤答\"" }, genre.SkipWhile(l => l != "\t\t科学問2").Skip(2).Take(4));
            foreach (string scene in new[] { "正答", "誤答", "タイムオーバー" })
            {
                Assert.Equal("\tgostart \"分岐\"", lines.SkipWhile(l => l != "start \"" + scene + "\"").ElementAt(2));
            }
        }

        [Fact]
        public void WriteSeveralGenresBranchesOnEachSlot()
        {
            // Genre B is empty, so the menu offers only A, C and D labelled with their counts,
            // while each stored ＿5tq2cwx2-n value keeps the slot index n (0, 2, 3).
            string source = this.Source("three.5tx", Genre("A", 1), Genre("B", 0), Genre("C", 1), Genre("D", 2));
            GotakuFile quiz = Read(GotakuFile.ReadFileType.GOTAKU_5TX, source);

            List<string> lines = this.Write(quiz, 1, 0, false);

            // The branch tests each value with brgossip in nested if true/elif false blocks; the
            // last genre D needs no test and sits in the innermost elif, so three genres take two
            // checks.
            Assert.Equal(
                new[]
                {
                    "\tmsg none, \"ジャンルを選択してください\", 2, true, false, false, false",
                    "\tif \"A(1)\"", "\t\tgetgossip \"＿5tq2cwx2-0\"", "\t\tgostart \"分岐\"",
                    "\telif \"C(1)\"", "\t\tgetgossip \"＿5tq2cwx2-2\"", "\t\tgostart \"分岐\"",
                    "\telif \"D(2)\"", "\t\tgetgossip \"＿5tq2cwx2-3\"", "\t\tgostart \"分岐\"",
                    "\tfi", "",
                    "start \"分岐\"",
                    "\tbrgossip \"＿5tq2cwx2-0\"", "\tif true", "\t\tgostart \"A\"", "\telif false",
                    "\t\tbrgossip \"＿5tq2cwx2-2\"", "\t\tif true", "\t\t\tgostart \"C\"", "\t\telif false", "\t\t\tgostart \"D\"",
                    "\t\tfi", "\tfi", "",
                },
                lines.SkipWhile(l => !l.StartsWith("\tmsg")).TakeWhile(l => l != "start \"A\""));
        }

        [Fact]
        public void GenreNameAndIndexFollowTheCounts()
        {
            // Questions are numbered across genres: A holds 0–2, B none and C 3–7. Question 4 is
            // therefore in C, whose index 1 counts only genres with questions; 8 is past the end
            // and gives empty and -1.
            string source = this.Source("count.5tx", Genre("A", 3), Genre("B", 0), Genre("C", 5));
            GotakuFile quiz = Read(GotakuFile.ReadFileType.GOTAKU_5TX, source);

            Assert.Equal("C", quiz.GetGenreName(4));
            Assert.Equal(1, quiz.GetGenreIndex(4));
            Assert.Equal(string.Empty, quiz.GetGenreName(8));
            Assert.Equal(-1, quiz.GetGenreIndex(8));
        }

        #endregion
        #region ●Shift-JIS 入出力

        [Fact]
        public void ShiftJisWriterAndReaderRoundTrip()
        {
            // A null string is written and read back as empty, and an empty entry survives inside
            // a collection.
            MemoryStream stream = new MemoryStream();
            ShiftJisWriter w = new ShiftJisWriter(stream);
            w.Write("漢字abc");
            w.Write((string)null);
            w.WriteCRLF("改行");
            w.Write(new StringCollection { "一行目", "" });
            w.Flush();

            using (ShiftJisReader r = new ShiftJisReader(new MemoryStream(stream.ToArray())))
            {
                Assert.Equal("漢字abc", r.ReadString());
                Assert.Equal("", r.ReadString());
                Assert.Equal("改行", r.ReadStringCRLF());
                Assert.Equal(new[] { "一行目", "" }, r.ReadStringCollection().Cast<string>());
            }

            // Four bytes holding 10 followed by a single byte are too little for each read method,
            // which must throw EndOfStreamException rather than return partial text.
            byte[] shortData = { 10, 0, 0, 0, (byte)'a' };
            Assert.Throws<EndOfStreamException>(() => new ShiftJisReader(new MemoryStream(shortData)).ReadString());
            Assert.Throws<EndOfStreamException>(() => new ShiftJisReader(new MemoryStream(shortData)).ReadStringCRLF());
            Assert.Throws<EndOfStreamException>(() => new ShiftJisReader(new MemoryStream(shortData)).ReadStringCollection());
        }

        #endregion
    }
}
