// Stand-in for UnityEngine.Texture and Texture2D: blank images that keep their size (and decode a PNG/JPEG header's size in LoadImage).
namespace UnityEngine
{
	public abstract class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D() { width = 1; height = 1; }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Reads the image size from PNG or JPEG data; false (and size unchanged) for anything else.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = BigEndian(data, 16);
				height = BigEndian(data, 20);
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF)
				{
					byte marker = data[i + 1];
					int len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = (data[i + 5] << 8) | data[i + 6];
						width = (data[i + 7] << 8) | data[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		static int BigEndian(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];
	}
}
