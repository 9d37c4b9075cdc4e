/*
 * Extends BinaryReader, which reads numbers little-endian, with readers for Shift-JIS strings in
 * several layouts. These are a string after a 32-bit length, a fixed-size field, a fixed-size
 * field with its high bits flipped, and LF-separated lines. Each reader checks the byte count it
 * receives and throws EndOfStreamException when the stream ends early.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Specialized;

namespace Compiler.Data
{
    /// <summary>
    /// Shift-JISをサポートしたLittle EndianなBinaryReader
    /// </summary>
    public class ShiftJisReader : BinaryReader
    {
        private static Encoding sjisEnc = Encoding.GetEncoding("shift-jis");
        private static char[] CR = { '\r' };
        private static char[] LF = { '\n' };

        /// <summary>エンコードとしてShift-JISを指定するコンストラクタ</summary>
        public ShiftJisReader(Stream output) : 
            base(output, ShiftJisReader.sjisEnc)
        { 
        }
        /// <summary>現在位置から次のバイト配列までスキップする</summary>
        public void SkipToNext()
        {
            // Reads a 32-bit length and passes over that many bytes; a length of 0 skips nothing.
            int next = this.ReadInt32();
            if(next != 0)
            {
                this.SkipBytes(next);
            }
        }
        /// <summary>現在位置から指定バイト分進める</summary>
        public void SkipBytes(Int64 size)
        {
            this.BaseStream.Seek(size, System.IO.SeekOrigin.Current);
        }

        /// <summary>現在位置から1バイト読み込んで値がある（EOFじゃない）かどうか検証する</summary>
        public bool IsEOF()
        {
            // PeekChar decodes one character without moving the position and returns -1 at the end
            // of the stream.
            return this.PeekChar() < 0;
        }

        /// <summary>
        /// 文字列を読み込む
        /// 先頭のデータ長(ヌル文字込み)を読み込み、
        /// 末尾のヌル文字を除いた文字列を返す
        /// </summary>
        public override string ReadString()
        {
            // The length counts the closing NUL, so 6 means 5 text bytes and 1 NUL. It must be at
            // least 1, because ReadBytes refuses a negative count.
            int size = this.ReadInt32();
            byte[] readBin = this.ReadBytes(size - 1);
            if(readBin.Length < size - 1)
            {
                throw new EndOfStreamException();
            }
            this.ReadByte();    // ヌル文字一個分も読み込む
            return ShiftJisReader.sjisEnc.GetString(readBin);
        }

        /// <summary>
        /// 先頭のデータ長分の文字列を読み込む
        /// </summary>
        public string ReadStringCRLF()
        {
            // Here the length covers only the text, with no terminator.
            int size = this.ReadInt32();
            byte[] readBin = this.ReadBytes(size);
            if(readBin.Length < size)
            {
                throw new EndOfStreamException();
            }
            return ShiftJisReader.sjisEnc.GetString(readBin);
        }

        /// <summary>文字列を読み込む（C言語の文字配列）</summary>
        /// <param name="size">次の文字列までの文字数(NULLは文字数外)</param>
        /// <returns>文字配列（TrimEndしてないので文字列長にスペースが入る場合がある）</returns>
        public string ReadCharString(Int32 size)
        {
            // NUL or space padding in the field is decoded into the string as it is.
            byte[] readBin = this.ReadBytes(size);
            if(readBin.Length < size)
            {
                throw new EndOfStreamException();
            }
            return ShiftJisReader.sjisEnc.GetString(readBin);
        }

        /// <summary>xorされた文字列を読み込む（C言語の文字配列）</summary>
        /// <param name="size">次の文字列までの文字数(NULLは文字数外)</param>
        /// <returns>末尾の空白を除いた文字列</returns>
        public string ReadXorCharString(Int32 size)
        {
            byte[] readBin = this.ReadBytes(size);
            if(readBin.Length < size)
            {
                throw new EndOfStreamException();
            }
            // Trailing 0x20 bytes are padding and are cut off before decoding.
            int last = readBin.Length - 1;

            // 空白はxorしない
            while (last >= 0 && readBin[last] == ' ')
                last--;

            int i = 0;
            while (i <= last)
            {
                // Flipping the high bit restores each byte, e.g. 0xC1 becomes 0x41. A space
                // between words is stored unflipped like the padding and stays as it is.
                if (readBin[i] != ' ')
                {
                    readBin[i] = (byte)(readBin[i] ^ 0x80);
                }
                byte first = readBin[i];
                i++;
                // After flipping, a byte in 0x81-0x9F or 0xE0-0xFC is a lead byte. Its next byte
                // is flipped without the space check and must fall in 0x40-0x7E or 0x80-0xFC.
                // Bytes 0xA1-0xDF stand alone, and any other byte above 0x7F throws, so a stored
                // 0x00 (which flips to 0x80) is refused.
                if ((first > 0x7F) && ((first < 0xA1) || (first > 0xDF)))
                {
                    if (((0x81 <= first) && (first <= 0x9F)) ||
                        ((0xE0 <= first) && (first <= 0xFC)))
                    {
                        readBin[i] = (byte)(readBin[i] ^ 0x80);
                        byte second = readBin[i];
                        i++;

                        // Shift_JISの第二バイト
                        if (((0x40 <= second) && (second <= 0x7E))
                            || ((0x80 <= second) && (second <= 0xFC)))
                        {
                        }
                        else
                        {
                            throw new EndOfStreamException();
                        }
                    }
                    else
                    {
                        throw new EndOfStreamException();
                    }
                }
            }
            // Decodes only up to the last character handled, leaving out the trimmed padding.
            return ShiftJisReader.sjisEnc.GetString(readBin, 0, i);
        }

        /// <summary>文字配列からStringCollectionへ</summary>
        public StringCollection ReadStringCollection()
        {
            int size = this.ReadInt32();
            // A length of zero yields an empty collection without reading any more bytes.
            if (size == 0)
            {
                return new StringCollection();
            }

            byte[] readBin = this.ReadBytes(size);
            if (readBin.Length < size)
            {
                throw new EndOfStreamException();
            }
            // Splits on LF and removes CR at line ends. The piece after the last LF is not added,
            // so "a\r\nb\r\n" gives "a" and "b", while "a\nb" gives only "a".
            string[] stringCollection = ShiftJisReader.sjisEnc.GetString(readBin).Split(ShiftJisReader.LF);

            StringCollection collection = new StringCollection();
            for (int i = 0, iMax = stringCollection.Length - 1; i < iMax; i++)
            {
                collection.Add(stringCollection[i].TrimEnd(ShiftJisReader.CR));
            }
            return collection;
        }
    }
}
