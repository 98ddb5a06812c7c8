/*
 * Converts strings to and from GZip-compressed UTF-8 bytes. Zip encodes the string and copies it
 * through a compressing GZipStream with CopyTo. Unzip reads the decompressed stream in chunks and
 * decodes them back to text.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Library.Syncronization.WCF
{


	public class GZipHelpers
	{
	
		public static void CopyTo(System.IO.Stream src, System.IO.Stream dest)
		{
			byte[] bytes = new byte[4096];

			int cnt;

			while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
			{
				dest.Write(bytes, 0, cnt);
			}
		}

		public static byte[] Zip(string str)
		{
			var bytes = Encoding.UTF8.GetBytes(str);

			using (var msi = new MemoryStream(bytes))
			using (var mso = new MemoryStream())
			{
				// Disposing the GZipStream writes its final block and footer into mso, so ToArray
				// must come after this block.
				using (var gs = new GZipStream(mso, CompressionMode.Compress))
				{
					CopyTo(msi, gs);
				}

				return mso.ToArray();
			}
		}

		public static string Unzip(byte[] bytes)
		{
			var msi = new MemoryStream(bytes);
			var mso = new GZipStream(msi, CompressionMode.Decompress);
					var msic = new byte[2048];
			char[] outChars = new char[4096];

			             Decoder d = Encoding.UTF8.GetDecoder();

			var sb = new StringBuilder();
		
			while(true )
			{
				int readCount = mso.Read(msic, 0,msic.Length);
				if (readCount == 0)
					break;
				// One Decoder holds any multibyte sequence split across 2048-byte chunks, so
				// characters survive chunk boundaries.
				int charLength = d.GetChars(msic, 0, readCount, outChars, 0);
				sb.Append(outChars, 0, charLength);
			}
			return sb.ToString();
		}
	}
}
