/*
 * Writes strings to a binary stream as Shift-JIS bytes, each after a four-byte int length rather
 * than BinaryWriter's own prefix. Strings are written zero-terminated, plain, or as a list joined
 * by CR LF.
 */
using System.Text;
using System.IO;

namespace Compiler.Data
{
	/// <summary>
	/// ShiftJisWriter の概要の説明です。
	/// </summary>
	public class ShiftJisWriter : BinaryWriter
	{
		public ShiftJisWriter(Stream output) : base(output, sjisEnc) {}

		public override void Write(string value)
		{
			// 文字列を shift-jis コードでバイナリ形式で書き込みます。

			if (value == null)
			{
				Write( 1 );
				Write( (byte)0 );
				return;
			}

			int length;
			byte[] buf = sjisEnc.GetBytes( value.ToCharArray() );
			// The length counts the trailing zero byte, so "ab" writes 3, then 'a', 'b', 0.
			length = buf.Length+1;
			Write( length );
			Write( buf );
            Write((byte)0);
		}

        public void WriteCRLF(string value)
        {
            // 文字列を shift-jis コードでバイナリ形式で書き込みます。

            if (value == null)
            {
                Write(0);
                return;
            }

            int length;
            byte[] buf = sjisEnc.GetBytes(value.ToCharArray());
            // No terminator follows, so the length is just the byte count, and null writes 0.
            length = buf.Length;
            Write(length);
            Write(buf);
        }



		public void Write( System.Collections.Specialized.StringCollection value )
		{
			// 文字列を shift-jis コードでバイナリ形式で書き込みます。

			if (value == null || value.Count == 0)
			{
				Write( 0 );
				return;
			}

			int length = 0;
			foreach ( string S in value )
			{
				// Each string adds 2 for its CR LF pair, so {"a","bc"} gives 3+4=7.
				length += sjisEnc.GetByteCount( S.ToCharArray() )+2;
			}
			Write( length );

			foreach ( string S in value )
			{
				byte[] buf = sjisEnc.GetBytes( S.ToCharArray() );
				Write( buf );
				Write( (byte)13 );
                Write( (byte)10 );
                
			}
		}

		private static Encoding sjisEnc = Encoding.GetEncoding("shift-jis");
	}
}
