/*
 * Draws black pixels on a white Bitmap, saves it to a temporary file and loads it through the
 * MiBitmap constructor. The tests then compare the class, the black-and-white image, the counters
 * or the 32 flags with fixed values, or check that setImagen followed by calcula_features matches
 * a fresh load.
 */
using System;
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
        // Imagen blanca de lado x lado con los pixeles dados en negro
        internal static Bitmap dibuja(IEnumerable<Point> negros, int lado = 16)
        {
            // Painted white first so unlisted pixels are background; every listed point must fall
            // inside the square.
            Bitmap imagen = new Bitmap(lado, lado);
            using (Graphics g = Graphics.FromImage(imagen))
                g.Clear(Color.White);
            foreach (Point p in negros)
                imagen.SetPixel(p.X, p.Y, Color.Black);
            return imagen;
        }

        // Guarda la imagen en un fichero temporal y la carga en un MiBitmap
        internal static MiBitmap carga(Bitmap imagen, string clase, bool calcularFeatures, ImageFormat formato = null)
        {
            // The file is deleted once the constructor returns; a null formato saves as PNG.
            string ruta = Path.GetTempFileName();
            imagen.Save(ruta, formato ?? ImageFormat.Png);
            try { return new MiBitmap(ruta, clase, calcularFeatures); }
            finally { File.Delete(ruta); }
        }

        // Un "O": cuadrado hueco de las columnas 4 a 11 y las filas 2 a 13
        internal static IEnumerable<Point> anillo()
        {
            // Rows 2 and 13 are filled over columns 4 to 11, then columns 4 and 11 over rows 3 to
            // 12: 36 pixels enclosing white columns 5 to 10.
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
            // Both ends are included: barra(2, 13) is 12 pixels.
            return Enumerable.Range(desde, hasta - desde + 1).Select(y => new Point(7, y));
        }

        // Trazo recto de un pixel de grueso entre dos puntos
        static IEnumerable<Point> linea(int x0, int y0, int x1, int y1)
        {
            // One step per unit of the longer axis, rounding the other: linea(1, 8, 8, 5) has n 7,
            // and k 1 gives (2, 8).
            int n = Math.Max(Math.Abs(x1 - x0), Math.Abs(y1 - y0));
            return Enumerable.Range(0, n + 1).Select(k => new Point(
                (int)Math.Round(x0 + (x1 - x0) * k / (double)n), (int)Math.Round(y0 + (y1 - y0) * k / (double)n)));
        }

        static int[] activos(MiBitmap bitmap, int desde = 0)
        {
            // Set flag indices from desde to 31, ascending; desde 26 keeps the six zone flags.
            return Enumerable.Range(desde, 32 - desde).Where(bitmap.getFeature).ToArray();
        }
        #endregion

        [Fact]
        public void Carga_umbraliza_en_blanco_y_negro_sin_calcular_features()
        {
            Bitmap imagen = dibuja(new[] { new Point(0, 0) });
            // Grey 127 is expected black and grey 128 white, which fixes the threshold between
            // them.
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

            // Una imagen indexada
            MiBitmap gif = carga(dibuja(anillo()), "O", false, ImageFormat.Gif);
            // A GIF reloads as an indexed image; (4, 2) is on the ring and (5, 3) is inside it.
            Assert.Equal("ff000000", gif.getImagen_bw().GetPixel(4, 2).Name);
            Assert.Equal("ffffffff", gif.getImagen_bw().GetPixel(5, 3).Name);
        }

        [Fact]
        public void Calcula_los_contadores_y_flags_de_un_anillo()
        {
            MiBitmap bitmap = carga(dibuja(anillo()), "O", true);

            Assert.Equal(new[] { 2, 2, 1, 0, 8 }, new[] { bitmap.getNumContactosX(), bitmap.getNumContactosY(),
                bitmap.getNumAgujeros(), bitmap.getNumPtosFinales(), bitmap.getNumPtosArbol() });
            Assert.Equal(new[] { 2, 4, 6, 7, 13, 20, 21, 22, 23, 26, 27, 28, 29, 30, 31 }, activos(bitmap));

            // Tres trazos que parten el blanco en cuatro regiones
            Assert.Equal(3, carga(dibuja(linea(1, 8, 8, 5).Concat(linea(10, 1, 3, 14)).Concat(linea(15, 0, 0, 14))), "", true).getNumAgujeros());

            // Imagen de 24x24: un bloque de 18x18 y una barra en la columna 21
            MiBitmap grande = carga(dibuja(Enumerable.Range(2, 18).SelectMany(y => Enumerable.Range(2, 18).Select(x => new Point(x, y)))
                .Concat(Enumerable.Range(2, 19).Select(y => new Point(21, y))), 24), "G", true);
            // 324 is the 18 by 18 block; the bar in column 21 spans rows 2 to 20.
            Assert.Equal(new[] { 2, 1, 0, 2, 324 }, new[] { grande.getNumContactosX(), grande.getNumContactosY(),
                grande.getNumAgujeros(), grande.getNumPtosFinales(), grande.getNumPtosArbol() });
        }

        [Fact]
        public void El_contorno_marca_las_zonas_por_las_que_pasa()
        {
            // A bar point has columna 7 * 2 / 16 = 0, and rows 2 to 13 give fila 0 to 2, so the
            // zones are 26, 28 and 30.
            Assert.Equal(new[] { 26, 28, 30 }, activos(carga(dibuja(barra(2, 13)), "1", true), 26));
            Assert.Empty(activos(carga(dibuja(new Point[0]), " ", true), 26));
        }

        [Fact]
        public void Un_trazo_que_toca_el_borde_da_sus_features()
        {
            // Rows 0 to 15 touch both edges; row 15 gives fila 15 * 3 / 16 = 2.
            MiBitmap bitmap = carga(dibuja(barra(0, 15)), "1", true);

            Assert.Equal(new[] { 26, 28, 30 }, activos(bitmap, 26));
        }

        [Fact]
        public void SetImagen_y_calcula_features_dan_los_flags_de_la_nueva_imagen()
        {
            MiBitmap bitmap = carga(dibuja(anillo()), "O", true);
            bitmap.setImagen(dibuja(barra(2, 13)));
            // Flags are compared after calcula_features and must equal a fresh load of the bar,
            // keeping none of the ring's.
            bitmap.calcula_features();

            MiBitmap nuevo = carga(dibuja(barra(2, 13)), "1", true);
            Assert.Equal(nuevo.getArrayFeatures(), bitmap.getArrayFeatures());
            Assert.Equal(new[] { 1, 3, 5, 9, 14, 15, 16, 18, 26, 28, 30 }, activos(bitmap));
            Assert.Equal(2, bitmap.getNumPtosFinales());

            // Una imagen mayor que la cargada
            bitmap.setImagen(dibuja(barra(2, 13), 20));
            bitmap.calcula_features();
            Assert.Equal(carga(dibuja(barra(2, 13), 20), "1", true).getArrayFeatures(), bitmap.getArrayFeatures());
        }
    }
}
