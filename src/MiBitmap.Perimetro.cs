using System.Collections;

namespace pracPID
{
    public partial class MiBitmap
    {
        #region Metodos

        #region matriz_perimetro

        /// <summary>
        /// Lays the outline on a matrix of 3 x 2 zones: three bands from top to bottom and two
        /// halves, left and right. Sets the flag 26 + 2 * fila + columna of each zone that the
        /// outline passes through. An empty outline sets none.
        /// </summary>
        private void matriz_perimetro(ArrayList perimetro)
        {
            int fila, columna;
            foreach (ArrayList coordenadas in perimetro)
            {
                //Zona del pixel del contorno
                fila = (int)coordenadas[1] * 3 / imagen.Height;
                columna = (int)coordenadas[0] * 2 / imagen.Width;
                features[26 + 2 * fila + columna] = true;
            }
        }

        #endregion

        #endregion
    }
}
