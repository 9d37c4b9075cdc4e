/*
 * Turns a chosen quiz file into a script file with a .cwx extension in the same folder. A file
 * arrives from the command line, the Open menu or a drop, and each route stores its path in
 * filename and calls OpenProcess. OpenProcess picks the reading format from the extension.
 * MakeFile has ReadQuiz load a GotakuFile, checks the question count and copies the mode,
 * time-limit and UnofficialPy settings from the form into that object. It then writes the script
 * and rewrites it line by line. Format and count problems are shown in a message box and end the
 * process early.
 */
using Compiler.Data;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Compiler
{
    public partial class Compiler : Form
    {
        #region ●メンバー変数

        /// <summary>選択されたファイル名(フルパス)</summary>
        private string filename = string.Empty;
        /// <summary>
        /// Folder of the input file, set by OpenProcess; MakeFile writes the .cwx output there.
        /// </summary>
        private string folderPath = string.Empty;
        /// <summary>
        /// Replaced by ReadQuiz on each open; MakeFile reads its question list and sets its output
        /// options before writing.
        /// </summary>
        private GotakuFile quiz;

        /// <summary>読み込み可能なクイズの最大数（おたく一休さん２がこの数までの考慮しかしていないため）</summary>
        private const int MAX_QUIZ_NUM = 65536;

        #endregion
        #region ●コンストラクタ

        public Compiler()
        {
            this.InitializeComponent();
            // Moving the selection from none to index 1 raises SelectedIndexChanged. With the
            // UnofficialPy box unchecked at start, that handler disables the mode list and the
            // time-limit input.
            this.comboBox1.SelectedIndex = 1;
        }

        #endregion
        #region ●イベント

        /// <summary>
        /// アプリケーション起動時にコマンドライン引数からファイルを開く処理
        /// </summary>
        private void Compiler_Load(object sender, EventArgs e)
        {
            var args = Environment.GetCommandLineArgs();
            // Length 2 means the program path plus exactly one argument. The path is made absolute
            // so that OpenProcess can take the output folder from it.
            if (args.Length == 2 && File.Exists(args[1]))
            {
                this.filename = Path.GetFullPath(args[1]);
                this.OpenProcess();
            }
        }

        /// <summary>
        /// ファイルを開くメニューをクリックしたとき
        /// </summary>
        private void ToolOpen_Click(object sender, EventArgs e)
        { 
            using (var opnFileDlg = new OpenFileDialog())
            {
                opnFileDlg.CheckFileExists = true;
                opnFileDlg.InitialDirectory = ".\\";
                opnFileDlg.Filter = "5tq問題ファイル(*.5tq)|*.5tq|5txファイル(*.5tx)|*.5tx|qt1～qt8ジャンルファイル(*.qt*)|*.qt*";
                opnFileDlg.FilterIndex = 0;

                if (opnFileDlg.ShowDialog() == DialogResult.OK)
                {
                    if (File.Exists(opnFileDlg.FileName))
                    {
                        this.filename = opnFileDlg.FileName;
                        this.OpenProcess();
                    }
                }
            }
        }

        /// <summary>
        /// ドラッグ中にカーソルが上を通過したとき
        /// </summary>
        private void Compiler_DragEnter(object sender, DragEventArgs e)
        {
            // Without an Effect the drop is refused, so DragDrop only fires for file data.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.All;
            }
        }

        /// <summary>
        /// ファイルがドロップされたとき
        /// </summary>
        private void Compiler_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // ファイルを開く
                string[] dropData = (string[])e.Data.GetData(DataFormats.FileDrop);
                // A drop of several files is ignored as a whole rather than taking the first one.
                if (dropData.Length == 1 && File.Exists(dropData[0]))
                {
                    this.filename = dropData[0];
                    this.OpenProcess();
                }
            }
        }

        /// <summary>
        /// UnofficialPy対応のチェック状態が変更された時
        /// </summary>
        private void CheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Reuses the mode handler so that the enabled state of both inputs follows the new
            // check state.
            this.ComboBox1_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// 新しいゲームのモードが変更された時
        /// </summary>
        private void ComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps the inputs consistent. Without UnofficialPy only memorization mode (index 1)
            // with no time limit is allowed. With it, a time limit can be set only in random mode
            // (index 0).
            if (this.checkBox1.Checked)
            {
                // UnofficialPy対応
                this.comboBox1.Enabled = true;

                if (this.comboBox1.SelectedIndex == 1)
                {
                    // 暗記モードは時限がない
                    this.numericUpDown1.Value = 0;
                    this.numericUpDown1.Enabled = false;
                }
                else
                {
                    this.numericUpDown1.Enabled = true;
                }
            }
            else
            {
                // 標準XEは暗記モード
                this.comboBox1.SelectedIndex = 1;
                this.comboBox1.Enabled = false;
                this.numericUpDown1.Value = 0;
                this.numericUpDown1.Enabled = false;
            }
        }

        #endregion
        #region ●メソッド

        /// <summary>
        /// コンパイルできるかどうかの判定を行い、コンパイルを行っていきます。
        /// </summary>
        private void OpenProcess()
        {
            // Path.GetExtension keeps the leading dot, and the ToLower below lets ".5TQ" match as
            // well.
            string extension = Path.GetExtension(this.filename);
            this.folderPath = Path.GetDirectoryName(this.filename);

            extension = extension.ToLower();
            if (extension.Equals(".5tq"))
            {
                // 5ﾀｸ2
                if (!this.MakeFile(this.filename, GotakuFile.ReadFileType.GOTAKU_5TQ))
                {
                    return;
                }
            }
            else if (extension.Equals(".5tx"))
            {
                // 5タク２
                if (!this.MakeFile(this.filename, GotakuFile.ReadFileType.GOTAKU_5TX))
                {
                    return;
                }
            }
            else if (extension.StartsWith(".qt") && extension.Length == 4)
            {
                // ジャンルファイル
                int quizGenre = 0;
                // Only a single digit from 1 to 8 after ".qt" is accepted, so ".qt3" gives 3 and
                // passes, while ".qt9" or ".qtx" is rejected. Whichever genre file is chosen, the
                // reader opens all eight siblings by replacing the last character.
                if (int.TryParse(extension[3].ToString(), out quizGenre) && quizGenre >= 1 && quizGenre <= 8)
                {
                    if (!this.MakeFile(this.filename, GotakuFile.ReadFileType.GOTAKU_QTN))
                    {
                        return;
                    }
                }
                else
                {
                    MessageBox.Show("対象のファイルではありません。");
                    return;
                }
            }
            else
            {
                // 対象以外
                MessageBox.Show("対象のファイルではありません。");
                return;
            }

            // Reached only when MakeFile returned true, because every failing branch returns
            // first.
            MessageBox.Show("シナリオ作成しました。");
        }

        /// <summary>
        /// Loads the file, checks the question count, writes the script beside the input under the
        /// input's base name, and then rewrites it. Returns false after showing the reason when
        /// loading or the count check fails. For C:\q\sample.qt3 the output is C:\q\sample.cwx.
        /// </summary>
        private bool MakeFile(string filename, GotakuFile.ReadFileType type)
        {
            string quizFileName = Path.GetFileNameWithoutExtension(filename);

            switch (type)
            {
                case GotakuFile.ReadFileType.GOTAKU_5TQ:
                case GotakuFile.ReadFileType.GOTAKU_5TX:
                case GotakuFile.ReadFileType.GOTAKU_QTN:
                    if (!this.ReadQuiz(filename, type))
                    {
                        return false;
                    }
                    break;
                default:
                    MessageBox.Show("ありえないクイズ形式です。");
                    return false;
            }

            // 最大問題数チェック（おたく一休さん２が最大65535問までの考慮なので、それより大きいのは受け付けない）
            int quizCount = this.quiz.quizDatas.Count;
            // quizDatas holds the questions of every genre together, so 0 means no genre had any.
            if (quizCount == 0)
            {
                MessageBox.Show("クイズがみつかりません。");
                return false;
            }
            else if (quizCount >= MAX_QUIZ_NUM)
            {
                MessageBox.Show("クイズは" + MAX_QUIZ_NUM.ToString() + "題未満のものにしてください。");
                return false;
            }

            // GotakuFile.Write reads these three fields, so they must be set before the Write call
            // below. The numeric value goes into the script unchanged.
            this.quiz.timeOverCount = (int)this.numericUpDown1.Value;
            this.quiz.quizMode = this.comboBox1.SelectedIndex;
            this.quiz.unofficialXE = this.checkBox1.Checked;

            // File.Create in FileIO.Write overwrites any earlier output with the same name.
            this.quiz.Write(this.folderPath + "\\" + quizFileName + ".cwx");

            // 空行を削除する
            string[] fileData = File.ReadAllLines(this.folderPath + "\\" + quizFileName + ".cwx", System.Text.Encoding.GetEncoding("SHIFT-JIS"));
            // The script's first line is dropped together with the 4-byte length prefix written
            // before it, which a CR or LF byte in the prefix can split over several lines. Blank
            // lines elsewhere in the script stay. Reading and writing both use Shift-JIS, so the
            // text keeps its encoding.
            fileData = fileData.SkipWhile(line => !line.EndsWith("start \"到着\"")).Skip(1).ToArray();
            File.WriteAllLines(this.folderPath + "\\" + quizFileName + ".cwx", fileData, System.Text.Encoding.GetEncoding("SHIFT-JIS"));
            return true;
        }

        /// <summary>
        /// クイズファイルを読み込む
        /// </summary>
        /// <param name="filename">
        /// クイズファイル名
        /// </param>
        /// <param name="type">
        /// クイズ形式６たく２（５tq）か、５たく２（５tx）か
        /// </param>
        /// <returns>
        /// 読み込めたか
        /// </returns>
        private bool ReadQuiz(string filename, GotakuFile.ReadFileType type)
        {
            try
            {
                // A new object each time, because Read appends to its header and question lists.
                this.quiz = new GotakuFile(type);
                this.quiz.Read(filename);
                return true;
            }
            catch (Exception ex)
            {
                // On any read error the message is shown, the application is asked to exit, and
                // the false result stops MakeFile.
                MessageBox.Show("クイズ読み込みに失敗しました。" + ex.Message);
                Application.Exit();
                return false;
            }
        }
        #endregion
    }
}
