// Stand-in for Gma.QrCodeNet (QR code encoder library, not served): QrEncoder, QrCode.Matrix and the
// GraphicsRenderer that 016 calls. The code itself is encoded by the served QRCoder package.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using QRCoder;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel { L, M, Q, H }

    /// <summary>The dark (true) and light modules of a code, without quiet zone.</summary>
    public class BitMatrix
    {
        private readonly bool[,] m_modules;

        internal BitMatrix(bool[,] a_modules)
        {
            m_modules = a_modules;
        }

        public bool this[int a_i, int a_j] => m_modules[a_i, a_j];

        public int Width => m_modules.GetLength(0);

        public int Height => m_modules.GetLength(1);
    }

    public class QrCode
    {
        internal QrCode(BitMatrix a_matrix)
        {
            Matrix = a_matrix;
        }

        public BitMatrix Matrix { get; }
    }

    public class QrEncoder
    {
        // QRCoder's module matrix carries a quiet zone of 4 modules on each side; the matrix here has none.
        private const int QRCoderQuietZone = 4;

        public QrEncoder(ErrorCorrectionLevel a_errorCorrectionLevel)
        {
            ErrorCorrectionLevel = a_errorCorrectionLevel;
        }

        public ErrorCorrectionLevel ErrorCorrectionLevel { get; set; }

        public QrCode Encode(string a_content)
        {
            var eccLevel = (QRCodeGenerator.ECCLevel)Enum.Parse(typeof(QRCodeGenerator.ECCLevel), ErrorCorrectionLevel.ToString());
            using (var generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(a_content, eccLevel))
            {
                int size = data.ModuleMatrix.Count - 2 * QRCoderQuietZone;
                var modules = new bool[size, size];
                for (int row = 0; row < size; row++)
                {
                    BitArray line = data.ModuleMatrix[row + QRCoderQuietZone];
                    for (int column = 0; column < size; column++)
                        modules[column, row] = line[column + QRCoderQuietZone];
                }
                return new QrCode(new BitMatrix(modules));
            }
        }
    }
}

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public enum QuietZoneModules { Zero = 0, Two = 2, Four = 4 }

    /// <summary>Each module is drawn ModuleSize pixels wide, with QuietZoneModules light modules around the code.</summary>
    public class FixedModuleSize
    {
        public FixedModuleSize(int a_moduleSize, QuietZoneModules a_quietZoneModules)
        {
            ModuleSize = a_moduleSize;
            QuietZoneModules = a_quietZoneModules;
        }

        public int ModuleSize { get; }

        public QuietZoneModules QuietZoneModules { get; }
    }

    public class GraphicsRenderer
    {
        private readonly FixedModuleSize m_size;
        private readonly Brush m_darkBrush;
        private readonly Brush m_lightBrush;

        public GraphicsRenderer(FixedModuleSize a_size, Brush a_darkBrush, Brush a_lightBrush)
        {
            m_size = a_size;
            m_darkBrush = a_darkBrush;
            m_lightBrush = a_lightBrush;
        }

        /// <summary>Draws the matrix into a bitmap of (modules + 2 * quiet zone) * module size pixels per side and writes it in the given format.</summary>
        public void WriteToStream(BitMatrix a_matrix, ImageFormat a_imageFormat, Stream a_stream)
        {
            int module = m_size.ModuleSize;
            int quiet = (int)m_size.QuietZoneModules;
            using (var bitmap = new Bitmap((a_matrix.Width + 2 * quiet) * module, (a_matrix.Height + 2 * quiet) * module))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.FillRectangle(m_lightBrush, 0, 0, bitmap.Width, bitmap.Height);
                    for (int x = 0; x < a_matrix.Width; x++)
                        for (int y = 0; y < a_matrix.Height; y++)
                            if (a_matrix[x, y])
                                graphics.FillRectangle(m_darkBrush, (x + quiet) * module, (y + quiet) * module, module, module);
                }
                bitmap.Save(a_stream, a_imageFormat);
            }
        }
    }
}
