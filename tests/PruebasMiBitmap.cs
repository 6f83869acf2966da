using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace pracPID
{
    public class PruebasMiBitmap
    {
        #region Imagenes
        // Imagen 16x16 blanca con los pixeles dados en negro
        internal static Bitmap dibuja(IEnumerable<Point> negros)
        {
            Bitmap imagen = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(imagen))
                g.Clear(Color.White);
            foreach (Point p in negros)
                imagen.SetPixel(p.X, p.Y, Color.Black);
            return imagen;
        }

        // Guarda la imagen en un fichero temporal y la carga en un MiBitmap
        internal static MiBitmap carga(Bitmap imagen, string clase, bool calcularFeatures)
        {
            string ruta = Path.GetTempFileName();
            imagen.Save(ruta, ImageFormat.Png);
            try { return new MiBitmap(ruta, clase, calcularFeatures); }
            finally { File.Delete(ruta); }
        }

        // Un "O": cuadrado hueco de las columnas 4 a 11 y las filas 2 a 13
        internal static IEnumerable<Point> anillo()
        {
            for (int k = 4; k < 12; k++)
            {
                yield return new Point(k, 2); yield return new Point(k, 13);
            }
            for (int k = 3; k < 13; k++)
            {
                yield return new Point(4, k); yield return new Point(11, k);
            }
        }

        // Un "1": barra vertical en la columna 7
        internal static IEnumerable<Point> barra(int desde, int hasta)
        {
            return Enumerable.Range(desde, hasta - desde + 1).Select(y => new Point(7, y));
        }

        static int[] activos(MiBitmap bitmap, int desde = 0)
        {
            return Enumerable.Range(desde, 32 - desde).Where(bitmap.getFeature).ToArray();
        }
        #endregion

        [Fact]
        public void Carga_umbraliza_en_blanco_y_negro_sin_calcular_features()
        {
            Bitmap imagen = dibuja(new[] { new Point(0, 0) });
            imagen.SetPixel(1, 0, Color.FromArgb(127, 127, 127));
            imagen.SetPixel(2, 0, Color.FromArgb(128, 128, 128));
            MiBitmap bitmap = carga(imagen, "A", false);

            Assert.Equal("A", bitmap.getClase());
            bitmap.setClase("B");
            Assert.Equal("B", bitmap.getClase());
            Assert.EndsWith(".tmp", bitmap.getPath());
            Assert.Equal(Color.FromArgb(127, 127, 127).ToArgb(), bitmap.getImagen().GetPixel(1, 0).ToArgb());
            Bitmap bw = bitmap.getImagen_bw();
            Assert.Equal(new[] { "ff000000", "ff000000", "ffffffff", "ffffffff" },
                Enumerable.Range(0, 4).Select(x => bw.GetPixel(x, 0).Name));
            Assert.Empty(activos(bitmap));
        }

        [Fact]
        public void Calcula_los_contadores_y_flags_de_un_anillo()
        {
            MiBitmap bitmap = carga(dibuja(anillo()), "O", true);

            Assert.Equal(new[] { 2, 2, 1, 0, 8 }, new[] { bitmap.getNumContactosX(), bitmap.getNumContactosY(),
                bitmap.getNumAgujeros(), bitmap.getNumPtosFinales(), bitmap.getNumPtosArbol() });
            Assert.Equal(new[] { 2, 4, 6, 7, 13, 20, 21, 22, 23, 26, 27, 28, 29, 30, 31 }, activos(bitmap));
        }

        [Fact]
        public void El_contorno_marca_las_zonas_por_las_que_pasa()
        {
            Assert.Equal(new[] { 26, 28, 30 }, activos(carga(dibuja(barra(2, 13)), "1", true), 26));
            Assert.Empty(activos(carga(dibuja(new Point[0]), " ", true), 26));
        }

        [Fact]
        public void Un_trazo_que_toca_el_borde_da_sus_features()
        {
            MiBitmap bitmap = carga(dibuja(barra(0, 15)), "1", true);

            Assert.Equal(new[] { 26, 28, 30 }, activos(bitmap, 26));
        }

        [Fact]
        public void SetImagen_y_calcula_features_dan_los_flags_de_la_nueva_imagen()
        {
            MiBitmap bitmap = carga(dibuja(anillo()), "O", true);
            bitmap.setImagen(dibuja(barra(2, 13)));
            bitmap.calcula_features();

            MiBitmap nuevo = carga(dibuja(barra(2, 13)), "1", true);
            Assert.Equal(nuevo.getArrayFeatures(), bitmap.getArrayFeatures());
            Assert.Equal(new[] { 1, 3, 5, 9, 14, 16, 18, 26, 28, 30 }, activos(bitmap));
            Assert.Equal(2, bitmap.getNumPtosFinales());
        }
    }
}
