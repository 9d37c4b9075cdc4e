/*
 * Reads one 256-byte genre record of a 5tq file. The record holds a 16-byte name, 2 skipped bytes,
 * the question count, another 16-bit value, a 12-byte player record name and an 8-byte code, then
 * 214 bytes skipped to reach the next record.
 */
using System.IO;

namespace Compiler.Data
{
    public class GotakuHeader : FileIO
    {
        public string genreName;
        public ushort questionCnt;
        ushort skip;
        public string playerFileName;
        string magicCode;

        public GotakuHeader()
        {
        }
        public override void Read(ShiftJisReader r)
        {
            Stream s = r.BaseStream;
            this.genreName = r.ReadCharString(16);
            s.Seek(2, SeekOrigin.Current);  // 先頭4バイト：問題クイズ功績賞, 5タク2
            this.questionCnt = r.ReadUInt16();
            this.skip = r.ReadUInt16();
            this.playerFileName = r.ReadCharString(12);
            this.magicCode = r.ReadCharString(8);
            s.Seek(214, SeekOrigin.Current);
        }
        public override void Write(ShiftJisWriter w)
        {
        }
    }
}
