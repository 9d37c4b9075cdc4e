/*
 * Base class for records and files read as Shift-JIS binary data. The public Read and Write
 * overloads open a file or byte array in a ShiftJisReader or ShiftJisWriter and pass it to the
 * abstract Read or Write that each subclass implements. Read by path stores the path first, so a
 * subclass can use FullPath while its reader method runs. Write with no arguments and Delete reuse
 * that stored path.
 */
using System.IO;

namespace Compiler.Data
{
    /// <summary>
    /// ファイル入出力の抽象クラス
    /// </summary>
    public abstract class FileIO
    {
        #region ●メンバ変数 
        /// <summary>
        /// Set by Read(string) or by FullPath; it is null until then, and Read(byte[]) leaves it
        /// unchanged.
        /// </summary>
        private string fullpath;
        #endregion

        #region ●プロパティ

        /// <summary>ファイルパス</summary>
        public string FullPath
        {
            get { return this.fullpath; }
            set { this.fullpath = value; }
        }

        #endregion

        #region ●コンストラクタ

        /// <summary>コンストラクタ</summary>
        public FileIO()
        {
        }

        /// <summary>コンストラクタ(オーバーロード)</summary>
        public FileIO( string fullpath)
        {
            // Calls the overridden Read before the derived constructor body runs, so at that point
            // an override sees only the derived field initializers.
            this.Read(fullpath);
        }

        #endregion

        #region ●メソッド (public)

        #region ●ファイル I/O メソッド

        /// <summary>
        /// ファイルを読み込みます。
        /// </summary>
        /// <param name="fullpath">読み込みファイルパス</param>
        public virtual void Read( string fullpath)
        {
            // ファイルパスを保存しておく
            this.fullpath = fullpath;

            // Shift-JIS、LEテキストリーダで開く
            using (ShiftJisReader r = new ShiftJisReader( File.OpenRead( fullpath)))
            {
                // 読み込み
                this.Read(r);
            }
        }

        /// <summary>
        /// バイト配列からファイルを読み込みます
        /// </summary>
        /// <param name="allBytes">ファイルのバイト配列</param>
        public virtual void Read( byte[] allBytes)
        {
            // Shift-JIS、LEテキストリーダで開く
            using ( ShiftJisReader r = new ShiftJisReader( new MemoryStream( allBytes)))
            {
                // 読み込み
                this.Read(r);
            }
        }

        /// <summary>
        /// ファイルに書き出します。
        /// </summary>
        /// <param name="fullpath">書き出しファイルパス</param>
        public virtual void Write(string fullpath)
        {
            // Shift-JIS、LEテキストライタで開く
            using (ShiftJisWriter w = new ShiftJisWriter(File.Create(fullpath)))
            {
                // 書き出し
                this.Write(w);
            }
        }

        /// <summary>
        /// ファイルに書き出します。
        /// </summary>
        public virtual void Write()
        {
            // 書き出し
            this.Write(this.fullpath);
        }

        /// <summary>
        /// ファイルを削除します。
        /// </summary>
        public virtual void Delete()
        {
            // A missing file is not an error; nothing is done in that case.
            if (File.Exists(this.fullpath))
            {
                File.Delete(this.fullpath);
            }
        }
        #endregion
        #endregion

        #region ●メソッド (public abstruct)

        /// <summary>
        /// ファイルを読み込みます。（抽象メソッド）
        /// </summary>
        /// <param name="r">Little Endianによるバイナリリーダ</param>
        public abstract void Read( ShiftJisReader r);

        /// <summary>
        /// ファイルに書き出します。（抽象メソッド）
        /// </summary>
        /// <param name="w">Little Endianによるバイナリライタ</param>
        public abstract void Write( ShiftJisWriter w);

        #endregion
    }
}
