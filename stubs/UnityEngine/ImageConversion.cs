// Stand-in for UnityEngine.ImageConversion: LoadImage takes the size from a PNG or JPEG header.
namespace UnityEngine
{
    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            int width;
            int height;
            if (!TryReadSize(data, out width, out height))
            {
                // On unreadable data this stub leaves the texture untouched, while Unity replaces
                // its contents with a small placeholder image.
                return false;
            }
            // Only the width and height are taken from the file header; no pixels are decoded.
            // Unity decodes the whole image into the texture.
            tex.width = width;
            tex.height = height;
            return true;
        }

        internal static bool TryReadSize(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data == null)
            {
                return false;
            }
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G'
                && data[12] == 'I' && data[13] == 'H' && data[14] == 'D' && data[15] == 'R')
            {
                width = ReadInt32(data, 16);
                height = ReadInt32(data, 20);
                return width > 0 && height > 0;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                return TryReadJpegSize(data, out width, out height);
            }
            return false;
        }

        private static bool TryReadJpegSize(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            int i = 2;
            while (i + 3 < data.Length)
            {
                if (data[i] != 0xFF)
                {
                    return false;
                }
                byte marker = data[i + 1];
                if (marker == 0xFF)
                {
                    i++;
                    continue;
                }
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    i += 2;
                    continue;
                }
                if (marker == 0xD9 || marker == 0xDA)
                {
                    return false;
                }
                int length = (data[i + 2] << 8) | data[i + 3];
                bool isFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (isFrame)
                {
                    if (i + 8 >= data.Length)
                    {
                        return false;
                    }
                    height = (data[i + 5] << 8) | data[i + 6];
                    width = (data[i + 7] << 8) | data[i + 8];
                    return width > 0 && height > 0;
                }
                if (length < 2)
                {
                    return false;
                }
                i += 2 + length;
            }
            return false;
        }

        private static int ReadInt32(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
    }
}
