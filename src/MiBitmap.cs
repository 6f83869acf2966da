/*
 * Loads an image file, thresholds it into a pure black and white copy, and derives a 32-slot
 * boolean feature vector plus a few counts from that copy. The constructor and setImagen both go
 * through depura_imagen, which runs depura_color on every pixel; the feature methods then read
 * pixels only from imagen_bw, comparing colour names with the black constant. calcula_features
 * clears the flags and then runs, in a fixed order, the axis crossing count, the white region
 * count, the end and junction point analysis and the outline trace. The crossing, region and end
 * point methods only ever switch flags on, so the clearing must come first for the vector to
 * describe a single image. The counts they find are kept in fields that the getters return.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;

namespace pracPID
{
    public partial class MiBitmap
    {
        #region Atributos
        /// <summary>
        /// Colour image as loaded or as passed to setImagen; its size also fixes the size of
        /// imagen_bw and of the per-pixel work arrays in the feature methods.
        /// </summary>
        Bitmap imagen;
        /// <summary>
        /// Thresholded copy holding only opaque black and opaque white pixels, rebuilt by
        /// depura_imagen whenever imagen changes; every pixel test in the feature methods reads
        /// this bitmap.
        /// </summary>
        Bitmap imagen_bw;
        Bitmap imagen_contactos;
        Bitmap imagen_holes;
        Bitmap imagen_end_tree_points;
        Bitmap imagen_perimeter;
        Bitmap imagen_relative_position;

        string clase;
        // vector de una dimensión para almacenar todas las features de una imagen
        bool[] features;
        // Contantes que contendran los valores de las diferentes features de la Imagen
        int numContactosX;
        int numContactosY;
        /// <summary>
        /// White regions beyond the first, as found by calcula_features_holes; it is -1 when the
        /// image is all black or all white.
        /// </summary>
        int numAgujeros;
        /// <summary>
        /// End points (exactly one black neighbour) found by the last
        /// calcula_features_end_tree_points run.
        /// </summary>
        int numPtosFinales;
        /// <summary>
        /// Junction entries (three or more black neighbours) left after that run merged
        /// neighbouring junction pixels.
        /// </summary>
        int numPtosArbol;
        string path;
        /// <summary>
        /// Hex ARGB name that Color.Name gives for opaque black read back with GetPixel; every
        /// black test compares against it, so a pixel only counts as black when it is exactly 0,0,0
        /// at full alpha, which depura_color guarantees for imagen_bw.
        /// </summary>
        string black = "ff000000";


        #endregion

        #region Metodos

        #region constructor

        /// <summary>
        /// Reads the file once into memory and closes it. The colour bitmap reads that copy, which
        /// stays open as long as the bitmap lives. depura_imagen builds the black and white bitmap
        /// from the colour copy. Holds 32 features, and the computing methods set indices 1 to 31.
        /// </summary>
        public MiBitmap(string path, string nombreClase, bool calcularFeatures)
        {
            // FileMode.Open throws if the file does not exist; the file itself is held open only
            // until the copy below is made.
            Stream read = new FileStream(path, FileMode.Open, FileAccess.Read); //Leemos de la ruta indicada
            //Copiamos el fichero a memoria, de donde lee la imagen mientras viva
            MemoryStream datos = new MemoryStream();
            read.CopyTo(datos);
            // Rewinds the copy, because CopyTo leaves the position at its end and Bitmap reads
            // from the current position.
            datos.Position = 0;
            //Cerramos la lectura
            read.Close();
            //Creamos el Bitmap de la imagen a color
            imagen = new Bitmap(datos, false);            
            //Clonamos la cadena que recibimos, nombre de la clase
            clase = nombreClase.Clone() as string;
            //Creamos el array de features
            features = new bool[32];

            this.path = path;
            // Has to run before any feature method, since they all read imagen_bw.
            depura_imagen();
            inicializa_features();            
            // With calcularFeatures false the flags stay cleared and the counters keep their
            // default of zero.
            if (calcularFeatures)
                calcula_features();
            else
                inicializa_features();
        }

        #endregion

        #region setClase
        /// <summary>
        /// Clone is called on the argument, so a null class name throws NullReferenceException.
        /// </summary>
        public void setClase(string clase)
        {
            this.clase = clase.Clone() as string;
        }
        #endregion

        #region getPath
        public string getPath()
        {
            return path;
        }
        #endregion

        #region getArrayFeatures
        // Devuelve el vector denominado ArrayFeatures
        public bool[] getArrayFeatures()
        {
            // Returns the live array, so writes made by the caller change this object's features
            // directly.
            return features;
        }
        #endregion

        #region getFeature
        public bool getFeature(int indice)
        {
            // Valid indices are 0 to 31; any other index throws IndexOutOfRangeException.
            return features[indice];
        }
        #endregion

        #region setFeatures
        public void setFeature(int indice, Boolean valor)
        {
            this.features[indice] = valor;
        }
        #endregion

        #region getClase
        // Devolvemos la clase de la imagen
        public string getClase()
        {
            return clase;
        }
        #endregion

        #region getImagen
        // Devolvemos la imagen
        public Bitmap getImagen()
        {
            // Returns the stored bitmap itself; drawing on it does not refresh imagen_bw, which
            // only setImagen rebuilds.
            return imagen;
        }
        #endregion

        #region setImagen
        /// <summary>
        /// Replacing the image rebuilds only the black and white copy, at the new size. The feature
        /// array and the counters keep the values from the previous image until calcula_features is
        /// called again.
        /// </summary>
        public void setImagen(Bitmap image)
        {
            //Guardamos la imagen clonada
            this.imagen = image.Clone() as Bitmap;
            depura_imagen();
        }
        #endregion

        #region getNumContactosX
        public int getNumContactosX()
        {
            // Strokes crossed by the middle row, which is half the number of colour changes
            // counted along it.
            return numContactosX;
        }
        #endregion

        #region getNumContactosY
        public int getNumContactosY()
        {
            // Strokes crossed by the middle column, counted the same way as for the row.
            return numContactosY;
        }
        #endregion

        #region getNumAgujeros
        public int getNumAgujeros()
        {
            return numAgujeros;
        }
        #endregion

        #region getNumPtosFinales
        public int getNumPtosFinales()
        {
            // Zero until calcula_features_end_tree_points has run.
            return numPtosFinales;
        }
        #endregion

        #region getNumPtosArbol
        public int getNumPtosArbol()
        {
            return numPtosArbol;
        }
        #endregion

        #region getImagen_bw
        // Devolvemos la imagen en blanco y negro
        public Bitmap getImagen_bw()
        {
            return imagen_bw;
        }

        #endregion

        #region inicializa_features
        private void inicializa_features()
        {
            // Starts at 1, so index 0 is never cleared here and keeps any value given to it
            // through setFeature.
            for (int i = 1; i < features.Length; i++)
            {
                features[i] = false;
            }
        }
        #endregion

        #region calcula_features
        // Funcion que calculara todas las features de una Imagen
        public void calcula_features()
        {
            // Clearing has to come first, because the counters below only switch flags on and
            // never back off.
            inicializa_features();
            // calculamos el numero de contactos
            calcula_features_num_contactos();
            calcula_features_holes();
            calcula_features_end_tree_points();
            // Runs last; it sets no flag itself and hands the traced outline to matriz_perimetro.
            calcula_features_perimeter();
        }
        #endregion

        #region calcula_features_num_contactos
        // Una vez tengamos generada la imagen en blanco y negro
        // Realizaremos los calculos de las contantes del numero de capas
        // y posiciones relativas
        public void calcula_features_num_contactos()
        {
            // Counts the changes between black and white along the middle row and the middle
            // column of imagen_bw. Each stroke crossed gives two changes, one on entering it and
            // one on leaving it, so halving the count gives the number of strokes crossed.
            int Height, Width, centroX, centroY, numContactos_X = 0, numContactos_Y = 0;            
            // Realizaremos el calculo para los valores en X e Y

            //Calculamos la altura y anchura de la imagen
            Height = imagen.Height;
            Width = imagen.Width;
            // Integer halves: a width of 7 gives column 3, and a width of 8 gives column 4.
            centroX = Width/2;
            centroY = Height/2;            

            //comprobamos el numero de capas por las que pasa el eje horizontal y vertical
            //calculamos numero de contactos con eje X
            Color pixel_anterior, pixel_actual;
            // The scan starts at the edge pixel, so a stroke touching the edge adds only its exit
            // change and the total comes out odd.
            pixel_anterior = imagen_bw.GetPixel(0, centroY);            
            // A width of 1 skips the loop and yields no crossings.
            for(int i = 1 ; i<Width ; i++) 
            {
                pixel_actual = imagen_bw.GetPixel(i, centroY);
                // imagen_bw holds only two colours, so any difference in name marks a black-white
                // edge.
                if (pixel_actual.Name.CompareTo(pixel_anterior.Name) != 0)
                    numContactos_X++;
                pixel_anterior = pixel_actual;
            }            
            //calculamos numero de contactos con eje Y

            pixel_anterior = imagen_bw.GetPixel(centroX, 0);
            // The column scan is the same as the row scan, with height in place of width.
            for (int j = 1; j < Height; j++)
            {
                pixel_actual = imagen_bw.GetPixel(centroX, j);
                if (pixel_actual.Name.CompareTo(pixel_anterior.Name) != 0)
                    numContactos_Y++;
                pixel_anterior = pixel_actual;
            }            
            //calculamos features de los contactos con el eje X
            if (numContactos_X/2 < 2)
                features[1] = true;
            else if (numContactos_X/2 == 2)
                features[2] = true;
            
            //calculamos features de los contactos con el eje Y
            if (numContactos_Y / 2 < 2)
                features[3] = true;
            else if (numContactos_Y / 2 == 2)
                features[4] = true;

            // The stored counters hold the same halved values that chose the flags.
            numContactosX = numContactos_X / 2;
            numContactosY = numContactos_Y / 2;
        }
        #endregion

        #region calcula_features_end_tree_points
        /// <summary>
        /// Classifies each black pixel of imagen_bw by its number of black 8-neighbours: exactly
        /// one marks an end point, three or more a junction. Junction pixels that form small
        /// clusters in raster order are merged into one entry, and the counts set features 7 to 13.
        /// Then two decaying heat maps, one built from end points and one from junctions, each
        /// yield six peaks, and a peak's closeness to a stored point sets one flag among features
        /// 14 to 25.
        /// </summary>
        public void calcula_features_end_tree_points()
        {
            int X, Y, numCaminos, aux1, aux2;
            bool esCercano;
            int Height, Width;
            // This local count shadows the field of the same name; the field receives its value
            // only at the end of the method.
            int numPtosFinales = 0;
            int numVert = 0;
            // Per-pixel accumulators, suma for the end point map and suma2 for the junction map;
            // C# creates them filled with zero.
            double[,] suma = new double[imagen.Width, imagen.Height];
            double[,] suma2 = new double[imagen.Width, imagen.Height];
            int x, y, j;
            double max;
            double factorD = 0;
            // Six peak coordinates for each map, one per flag in features 14 to 19 and 20 to 25;
            // entries never found stay at (0,0).
            int[] maxXC = new int[6];
            int[] maxYC = new int[6];
            int[] maxXC2 = new int[6];
            int[] maxYC2 = new int[6];
            // Room for one entry per pixel, the most junction pixels or end points an image can
            // hold. The scan stores one entry per qualifying pixel.
            int [] vertX = new int[imagen.Width * imagen.Height];
            int [] vertY = new int[imagen.Width * imagen.Height];
            int [] pfnX = new int[imagen.Width * imagen.Height];
            int [] pfnY = new int[imagen.Width * imagen.Height];

            //Calculamos la altura y anchura de la imagen
            Height = imagen.Height;
            Width = imagen.Width;

            numPtosFinales = 0;

            // Rows are scanned outermost, so both stored lists come out sorted by Y and then by X,
            // and the cluster patterns below rely on that order.
            for (Y = 0; Y < Height; Y++)
            {
                for (X = 0; X < Width; X++)
                {
                    //Recorremos la imagen buscando pixeles negros
                    if (imagen_bw.GetPixel(X, Y).Name == black)
                    {
                        // una vez que tenemos el pixel negro comprobamos si es un punto final o de union

                        // leemos los caminos que tiene cerca
                        numCaminos = 0;
                        // comprobamos los 8 pixeles de al rededor
                        // Comprobamos el de la izquierda arriba

                        if (X != 0)
                        {
                            if (Y != 0)
                            {
                                if (imagen_bw.GetPixel(X - 1, Y - 1).Name == black)
                                    numCaminos++;
                            }
                            if (imagen_bw.GetPixel(X - 1, Y).Name == black)
                                numCaminos++;

                            if (Y < Height - 1)
                            {
                                if (imagen_bw.GetPixel(X - 1, Y + 1).Name == black)
                                    numCaminos++;
                            }
                        }

                        // Comprobamos el de arriba
                        if (Y != 0)
                        {
                            if (imagen_bw.GetPixel(X, Y - 1).Name == black)
                                numCaminos++;
                        }

                        // Comprobamos el de abajo
                        if (Y < Height - 1)
                        {
                            if (imagen_bw.GetPixel(X, Y + 1).Name == black)
                                numCaminos++;
                        }

                        //Comprobamos los de la derecha
                        if (X < Width - 1)
                        {
                            if (Y != 0)
                            {
                                if (imagen_bw.GetPixel(X + 1, Y - 1).Name == black)
                                    numCaminos++;
                            }

                            if (imagen_bw.GetPixel(X + 1, Y).Name == black)
                                numCaminos++;

                            if (Y < Height - 1)
                            {
                                if (imagen_bw.GetPixel(X + 1, Y + 1).Name == black)
                                    numCaminos++;
                            }
                        }

                        //Guardamos la posicion en la estructura adecuada
                        //Si es 1 Punto Final
                        
                        if (numCaminos == 1)
                        {

                            pfnX[numPtosFinales] = X;
                            pfnY[numPtosFinales] = Y;
                            numPtosFinales++;


                            
                        }                        

                        // Three or more black neighbours mark a branching point; a thick stroke
                        // yields several such pixels next to each other, hence the merging below.
                        if (numCaminos >= 3)
                        {
                            vertX[numVert] = X;
                            vertY[numVert] = Y;
                            numVert++;
                        }                        
                        
                            

                    }
                }
            }
            
            //Ahora ordenamos los vetices para crear features más próximas


            for (X = 0; X < numVert - 1; X++)
            {
                // Five-pixel plus: the next entries lie at (x-1,y+1), (x,y+1), (x+1,y+1) and
                // (x,y+2). The test X < numVert - 4 keeps index X+4 in range, and entry X moves to
                // the centre (x,y+1).
                if (X < numVert - 4 && vertX[X+1]+1 == vertX[X] && vertY[X+1]-1 == vertY[X] && vertX[X+2] == vertX[X] && vertY[X+2]-1 == vertY[X] && vertX[X+3]-1 == vertX[X] && vertY[X+3]-1 == vertY[X] && vertX[X+4] == vertX[X] && vertY[X+4]-2 == vertY[X]  )
                {

                    numVert -= 4;
                    vertY[X] = vertY[X] + 1;
                    // Shifts the tail left by four to close the gap after entry X.
                    for (Y = X + 1; Y < numVert; Y++)
                    {
                        vertX[Y] = vertX[Y + 4];
                        vertY[Y] = vertY[Y + 4];

                    }
                    vertX[numVert] = 0;
                    vertY[numVert] = 0;
                    vertX[numVert + 1] = 0;
                    vertY[numVert + 1] = 0;
                    vertX[numVert + 2] = 0;
                    vertY[numVert + 2] = 0;
                    vertX[numVert + 3] = 0;
                    vertY[numVert + 3] = 0;


                }
                // The bound is checked once for all four three-entry patterns, and each pattern
                // sees the list as the ones before it left it.
                if (X < numVert - 3)
                {
                    // Entries at (x,y+1), (x+1,y+1) and (x,y+2): the kept entry moves to
                    // (x+1,y+1).
                    if (vertX[X + 1] == vertX[X] && vertY[X + 1]-1 == vertY[X] && vertX[X + 2]-1 == vertX[X] && vertY[X + 2]-1 == vertY[X] && vertX[X + 3] == vertX[X] && vertY[X + 3]-2 == vertY[X] )
                    {
                        numVert -= 3;
                        vertX[X] = vertX[X] + 1;
                        vertY[X] = vertY[X] + 1;
                        for (Y = X + 1; Y < numVert; Y++)
                        {
                            vertX[Y] = vertX[Y + 3];
                            vertY[Y] = vertY[Y + 3];

                        }
                        vertX[numVert] = 0;
                        vertY[numVert] = 0;
                        vertX[numVert + 1] = 0;
                        vertY[numVert + 1] = 0;
                        vertX[numVert + 2] = 0;
                        vertY[numVert + 2] = 0;

                    }
                    // Entries at (x-1,y+1), (x,y+1) and (x,y+2): the kept entry moves to
                    // (x-1,y+1).
                    if (vertX[X + 1]+1 == vertX[X] && vertY[X + 1]-1 == vertY[X] && vertX[X + 2] == vertX[X] && vertY[X + 2]-1 == vertY[X] && vertX[X + 3] == vertX[X] && vertY[X + 3] -2 == vertY[X] )
                    {
                        numVert -= 3;
                        vertX[X] = vertX[X] - 1;
                        vertY[X] = vertY[X] + 1;
                        for (Y = X + 1; Y < numVert; Y++)
                        {
                            vertX[Y] = vertX[Y + 3];
                            vertY[Y] = vertY[Y + 3];

                        }
                        vertX[numVert] = 0;
                        vertY[numVert] = 0;
                        vertX[numVert + 1] = 0;
                        vertY[numVert + 1] = 0;
                        vertX[numVert + 2] = 0;
                        vertY[numVert + 2] = 0;

                    }


                    // Entries at (x-1,y+1), (x,y+1) and (x+1,y+1), a row of three under (x,y):
                    // entry X stays where it is.
                    if (vertX[X+1]+1 == vertX[X] && vertY[X + 1]-1== vertY[X] && vertX[X + 2] == vertX[X] && vertY[X + 2]-1 == vertY[X] && vertX[X+3]-1 == vertX[X] && vertY[X+3]-1 == vertY[X]  )
                    {
                        numVert -= 3;
                        for (Y = X + 1; Y < numVert; Y++)
                        {
                            vertX[Y] = vertX[Y + 3];
                            vertY[Y] = vertY[Y + 3];

                        }
                        vertX[numVert] = 0;
                        vertY[numVert] = 0;
                        vertX[numVert + 1] = 0;
                        vertY[numVert + 1] = 0;
                        vertX[numVert + 2] = 0;
                        vertY[numVert + 2] = 0;

                    }


                    // Entries at (x+1,y), (x+2,y) and (x+1,y+1): the kept entry moves to (x+1,y).
                    if (vertX[X + 1] - 1 == vertX[X] && vertY[X + 1] == vertY[X] && vertX[X + 2] -2 == vertX[X] && vertY[X + 2] == vertY[X] && vertX[X + 3] -1 == vertX[X] && vertY[X + 3] - 1 == vertY[X])
                    {
                        numVert -= 3;
                        vertX[X] = vertX[X] + 1;
                        for (Y = X + 1; Y < numVert; Y++)
                        {
                            vertX[Y] = vertX[Y + 3];
                            vertY[Y] = vertY[Y + 3];

                        }
                        vertX[numVert] = 0;
                        vertY[numVert] = 0;
                        vertX[numVert + 1] = 0;
                        vertY[numVert + 1] = 0;
                        vertX[numVert + 2] = 0;
                        vertY[numVert + 2] = 0;
                    }
                }


                // Two entries at (x-1,y+1) and (x,y+1): the kept entry moves to (x-1,y+1).
                if (X < numVert - 2 && vertX[X + 1]+1 == vertX[X] && vertY[X + 1]-1 == vertY[X] && vertX[X + 2] == vertX[X] && vertY[X + 2]-1 == vertY[X] )
                {
                    numVert -= 2;
                    vertX[X] = vertX[X] - 1;
                    vertY[X] = vertY[X] + 1;
                    for (Y = X + 1; Y < numVert; Y++)
                    {
                        vertX[Y] = vertX[Y + 2];
                        vertY[Y] = vertY[Y + 2];
                    }
                    vertX[numVert] = 0;
                    vertY[numVert] = 0;
                    vertX[numVert + 1] = 0;
                    vertY[numVert + 1] = 0;
                }
                
            }

            
            //Una vez Ordenados los puntos finales y los puntos de union
            //Creamos las features en torno a ellos

            //Generamos las primeras features con los puntos finales
            if (numPtosFinales <= 3)
                features[7+numPtosFinales] = true;
            else
                features[10] = true;

            // The end point flags just above map 0, 1 and 2 points to features 7, 8 and 9, while 3
            // or more points all give 10. Here 1, 2 or 3 junctions give 11, 12 or 13, more than 3
            // also give 13, and zero junctions set no flag; for example, 5 junctions set only
            // features[13].
            if (numVert <= 3 && numVert > 0)
                features[10+numVert] = true;
            else if (numVert > 3)
                features[13] = true;


            //Segunda Generacion de features, 6 coordenadas relativas a los posibles
            //puntos de union que tengamos, o sufieciente tamaño de imagen

            //Vaciamos las matrices
            for (X = 0; X < Width; X++)
            {
                for (Y = 0; Y < Height; Y++)
                {
                    suma[X, Y] = 0;
                }
            }


            //Generamos un pseudo histograma para detectar que tenemos una concentracion en alguna posicion
            numCaminos = 3;
            // For each end point, round Y adds 1/(Y+1) over the cells from point-Y up to point+Y-1
            // on both axes, and round 0 adds nothing. Example: an end point at (10,10) adds 1/2 to
            // the 2x2 block with x and y in 9..10 and 1/3 to the 4x4 block with x and y in 8..11,
            // so that 2x2 block reaches 5/6 and the rest of the 4x4 block 1/3.
            for (X = 0; X < numPtosFinales; X++)
            {
                for (Y = 0; Y < numCaminos; Y++)
                {
                    // A start below zero fails the loop condition at once, so a point whose X or Y
                    // is below Y adds nothing in that round, and the far edge clips at Width and
                    // Height.
                    for (aux1 = pfnX[X] - Y; aux1 < pfnX[X] + Y && aux1 < Width && aux1 >= 0; aux1++)

                        for (aux2 = pfnY[X] - Y; aux2 < pfnY[X] + Y && aux2 < Height && aux2 >= 0; aux2++)
                            suma[aux1, aux2] = 1.0 / (Y + 1.0) + suma[aux1, aux2];
                }
            }

            //guardamos el maximo
            max = 0;
            // The strict comparison keeps the first of equal values in column-major order, so in
            // the example above the peak is (9,9); with no end points every cell is 0 and the peak
            // stays (0,0).
            for (X = 0; X < Width; X++)
            {
                for (Y = 0; Y < Height; Y++)
                {
                    if (suma[X, Y] > max)
                    {
                        max = suma[X, Y];
                        maxXC[0] = X;
                        maxYC[0] = Y;
                    }
                }
            }

            // Each of the five rounds below scales the 2x2 and 4x4 blocks placed around the last
            // peak as in the histogram, by 0.8/2 and then 0.8/3. The 2x2 block lies inside both
            // and ends at about 0.107 of its value, while the rest of the 4x4 block ends at about
            // 0.267; the 5/6 from the example drops to about 0.089.
            factorD = 0.8;
            for (Y = 0; Y < numCaminos; Y++)
            {
                for (aux1 = maxXC[0] - Y; aux1 < maxXC[0] + Y && aux1 < Width && aux1 >= 0; aux1++)

                    for (aux2 = maxYC[0] - Y; aux2 < maxYC[0] + Y && aux2 < Height && aux2 >= 0; aux2++)
                        suma[aux1, aux2] = (suma[aux1, aux2] / (Y + 1.0)) * factorD;
            }

            // Peaks 1 to 5 repeat the same search and scaling, each time on the map the previous
            // round left behind.
            max = 0;
            for (X = 0; X < Width; X++)
            {
                for (Y = 0; Y < Height; Y++)
                {
                    if (suma[X, Y] > max)
                    {
                        max = suma[X, Y];
                        maxXC[1] = X;
                        maxYC[1] = Y;
                    }
                }
            }

            for (Y = 0; Y < numCaminos; Y++)
            {
                for (aux1 = maxXC[1] - Y; aux1 < maxXC[1] + Y && aux1 < Width && aux1 >= 0; aux1++)

                    for (aux2 = maxYC[1] - Y; aux2 < maxYC[1] + Y && aux2 < Height && aux2 >= 0; aux2++)
                        suma[aux1, aux2] = suma[aux1, aux2] / (Y + 1.0) * factorD;
            }

            max = 0;
            for (X = 0; X < Width; X++)
            {
                for (Y = 0; Y < Height; Y++)
                {
                    if (suma[X, Y] > max)
                    {
                        max = suma[X, Y];
                        maxXC[2] = X;
                        maxYC[2] = Y;
                    }
                }
            }
            for (Y = 0; Y < numCaminos; Y++)
            {
                for (aux1 = maxXC[2] - Y; aux1 < maxXC[2] + Y && aux1 < Width && aux1 >= 0; aux1++)

                    for (aux2 = maxYC[2] - Y; aux2 < maxYC[2] + Y && aux2 < Height && aux2 >= 0; aux2++)
                        suma[aux1, aux2] = suma[aux1, aux2] / (Y + 1.0) * factorD;
            }
            max = 0;
            for (X = 0; X < Width; X++)
            {
                for (Y = 0; Y < Height; Y++)
                {
                    if (suma[X, Y] > max)
                    {
                        max = suma[X, Y];
                        maxXC[3] = X;
                        maxYC[3] = Y;
                    }
                }
            }
            for (Y = 0; Y < numCaminos; Y++)
            {
                for (aux1 = maxXC[3] - Y; aux1 < maxXC[3] + Y && aux1 < Width && aux1 >= 0; aux1++)

                    for (aux2 = maxYC[3] - Y; aux2 < maxYC[3] + Y && aux2 < Height && aux2 >= 0; aux2++)
                        suma[aux1, aux2] = suma[aux1, aux2] / (Y + 1.0) * factorD;
            }
            max = 0;
            for (X = 0; X < Width; X++)
            {
                for (Y = 0; Y < Height; Y++)
                {
                    if (suma[X, Y] > max)
                    {
                        max = suma[X, Y];
                        maxXC[4] = X;
                        maxYC[4] = Y;
                    }
                }
            }
            for (Y = 0; Y < numCaminos; Y++)
            {
                for (aux1 = maxXC[4] - Y; aux1 < maxXC[4] + Y && aux1 < Width && aux1 >= 0; aux1++)

                    for (aux2 = maxYC[4] - Y; aux2 < maxYC[4] + Y && aux2 < Height && aux2 >= 0; aux2++)
                        suma[aux1, aux2] = suma[aux1, aux2] / (Y + 1.0) * factorD;
            }
            max = 0;
            for (X = 0; X < Width; X++)
            {
                for (Y = 0; Y < Height; Y++)
                {
                    if (suma[X, Y] > max)
                    {
                        max = suma[X, Y];
                        maxXC[5] = X;
                        maxYC[5] = Y;
                    }
                }
            }

            //Vaciamos las matrices

            for (X = 0; X < Width; X++)
            {
                for (Y = 0; Y < Height; Y++)
                {
                    suma2[X, Y] = 0;
                }
            }

            //Generamos un pseudo histograma para detectar que tenemos una concentracion en alguna posicion
            numCaminos = 3;
            // The same histogram, rounds and 0.8 scaling as for end points, this time built from
            // the merged junction list into suma2.
            for (X = 0; X < numVert; X++)
            {
                for (Y = 0; Y < numCaminos; Y++)
                {
                    for (aux1 = vertX[X] - Y; aux1 < vertX[X] + Y && aux1 < Width && aux1 >= 0; aux1++)

                        for (aux2 = vertY[X] - Y; aux2 < vertY[X] + Y && aux2 < Height && aux2 >= 0; aux2++)
                            suma2[aux1, aux2] = 1.0 / (Y + 1.0) + suma2[aux1, aux2];
                }
            }

            //guardamos el maximo
            max = 0;
            // With no junctions suma2 stays zero and all six entries of maxXC2 and maxYC2 stay
            // (0,0).
            for (X = 0; X < Width; X++)
            {
                for (Y = 0; Y < Height; Y++)
                {
                    if (suma2[X, Y] > max)
                    {
                        max = suma2[X, Y];
                        maxXC2[0] = X;
                        maxYC2[0] = Y;
                    }
                }
            }

            for (Y = 0; Y < numCaminos; Y++)
            {
                for (aux1 = maxXC2[0] - Y; aux1 < maxXC2[0] + Y && aux1 < Width && aux1 >= 0; aux1++)

                    for (aux2 = maxYC2[0] - Y; aux2 < maxYC2[0] + Y && aux2 < Height && aux2 >= 0; aux2++)
                        suma2[aux1, aux2] = (suma2[aux1, aux2] / (Y + 1.0)) * factorD;
            }

            max = 0;
            for (X = 0; X < Width; X++)
            {
                for (Y = 0; Y < Height; Y++)
                {
                    if (suma2[X, Y] > max)
                    {
                        max = suma2[X, Y];
                        maxXC2[1] = X;
                        maxYC2[1] = Y;
                    }
                }
            }
            for (Y = 0; Y < numCaminos; Y++)
            {
                for (aux1 = maxXC2[1] - Y; aux1 < maxXC2[1] + Y && aux1 < Width && aux1 >= 0; aux1++)

                    for (aux2 = maxYC2[1] - Y; aux2 < maxYC2[1] + Y && aux2 < Height && aux2 >= 0; aux2++)
                        suma2[aux1, aux2] = suma2[aux1, aux2] / (Y + 1.0) * factorD;
            }

            max = 0;
            for (X = 0; X < Width; X++)
            {
                for (Y = 0; Y < Height; Y++)
                {
                    if (suma2[X, Y] > max)
                    {
                        max = suma2[X, Y];
                        maxXC2[2] = X;
                        maxYC2[2] = Y;
                    }
                }
            }
            for (Y = 0; Y < numCaminos; Y++)
            {
                for (aux1 = maxXC2[2] - Y; aux1 < maxXC2[2] + Y && aux1 < Width && aux1 >= 0; aux1++)

                    for (aux2 = maxYC2[2] - Y; aux2 < maxYC2[2] + Y && aux2 < Height && aux2 >= 0; aux2++)
                        suma2[aux1, aux2] = suma2[aux1, aux2] / (Y + 1.0) * factorD;
            }
            max = 0;
            for (X = 0; X < Width; X++)
            {
                for (Y = 0; Y < Height; Y++)
                {
                    if (suma2[X, Y] > max)
                    {
                        max = suma2[X, Y];
                        maxXC2[3] = X;
                        maxYC2[3] = Y;
                    }
                }
            }
            for (Y = 0; Y < numCaminos; Y++)
            {
                for (aux1 = maxXC2[3] - Y; aux1 < maxXC2[3] + Y && aux1 < Width && aux1 >= 0; aux1++)

                    for (aux2 = maxYC2[3] - Y; aux2 < maxYC2[3] + Y && aux2 < Height && aux2 >= 0; aux2++)
                        suma2[aux1, aux2] = suma2[aux1, aux2] / (Y + 1.0) * factorD;
            }
            max = 0;
            for (X = 0; X < Width; X++)
            {
                for (Y = 0; Y < Height; Y++)
                {
                    if (suma2[X, Y] > max)
                    {
                        max = suma2[X, Y];
                        maxXC2[4] = X;
                        maxYC2[4] = Y;
                    }
                }
            }
            for (Y = 0; Y < numCaminos; Y++)
            {
                for (aux1 = maxXC2[4] - Y; aux1 < maxXC2[4] + Y && aux1 < Width && aux1 >= 0; aux1++)

                    for (aux2 = maxYC2[4] - Y; aux2 < maxYC2[4] + Y && aux2 < Height && aux2 >= 0; aux2++)
                        suma2[aux1, aux2] = suma2[aux1, aux2] / (Y + 1.0) * factorD;
            }
            max = 0;
            for (X = 0; X < Width; X++)
            {
                for (Y = 0; Y < Height; Y++)
                {
                    if (suma2[X, Y] > max)
                    {
                        max = suma2[X, Y];
                        maxXC2[5] = X;
                        maxYC2[5] = Y;
                    }
                }
            }



            //Generamos las feauters de los puntos finales en torno a los coordenadas que teniamos antes


            for (X = 0; X < maxXC.Length; X++)
            {
                // Flag 14+X is set when any end point lies in the 3x3 block centred on peak X, the
                // peak itself included; the peak (9,9) from the example is near (10,10). With no
                // end points the inner loop never runs, and features 14 to 19 stay false.
                x = maxXC[X];
                y = maxYC[X];
                esCercano = false;
                // The !esCercano condition ends the search at the first nearby end point.
                for (j = 0; j < numPtosFinales && !esCercano; j++)
                {
                    if (pfnX[j] == x && pfnY[j] + 1 == y)
                        esCercano = true;

                    if (pfnX[j] == x && pfnY[j] == y)
                        esCercano = true;

                    if (pfnX[j] == x && pfnY[j] - 1 == y)
                        esCercano = true;


                    if (pfnX[j] - 1 == x && pfnY[j] - 1 == y)
                        esCercano = true;

                    if (pfnX[j] - 1 == x && pfnY[j] == y)
                        esCercano = true;

                    if (pfnX[j] - 1 == x && pfnY[j] + 1 == y)
                        esCercano = true;



                    if (pfnX[j] + 1 == x && pfnY[j] + 1 == y)
                        esCercano = true;


                    if (pfnX[j] + 1 == x && pfnY[j] == y)
                        esCercano = true;

                    if (pfnX[j] + 1 == x && pfnY[j] - 1 == y)
                        esCercano = true;

                }
                if (esCercano)
                    features[14+X] = true;
            }


            //Generamos las feauters de los puntos de union en torno a los coordenadas que teniamos antes


            for (X = 0; X < maxXC2.Length; X++)
            {
                // The same 3x3 test, here against the merged junction list, sets features 20 to 25
                // in peak order.
                aux1 = maxXC2[X];
                aux2 = maxYC2[X];
                esCercano = false;
                for (j = 0; j < numVert && !esCercano; j++)
                {
                    if (vertX[j] == aux1 && vertY[j] + 1 == aux2)
                        esCercano = true;

                    if (vertX[j] == aux1 && vertY[j] == aux2)
                        esCercano = true;

                    if (vertX[j] == aux1 && vertY[j] - 1 == aux2)
                        esCercano = true;

                    if (vertX[j] - 1 == aux1 && vertY[j] - 1 == aux2)
                        esCercano = true;

                    if (vertX[j] - 1 == aux1 && vertY[j] == aux2)
                        esCercano = true;

                    if (vertX[j] - 1 == aux1 && vertY[j] + 1 == aux2)
                        esCercano = true;


                    if (vertX[j] + 1 == aux1 && vertY[j] + 1 == aux2)
                        esCercano = true;

                    if (vertX[j] + 1 == aux1 && vertY[j] == aux2)
                        esCercano = true;

                    if (vertX[j] + 1 == aux1 && vertY[j] - 1 == aux2)
                        esCercano = true;

                }
                if (esCercano)
                    features[20 + X] = true;
            }

            // Stores the counts after merging, so numPtosArbol counts merged junction entries, not
            // raw pixels.
            numPtosArbol = numVert;
            this.numPtosFinales = numPtosFinales;

            
        }

        #endregion

        #region calcula_features_holes

        /// <summary>
        /// Labels the white pixels of imagen_bw into 4-connected regions in one raster pass that
        /// looks only at the neighbours above and to the left, recording every pair of labels that
        /// meet. The pairs are folded into groups, each pixel is relabelled with the first label of
        /// its group, and the distinct labels, including the 0 of black, are counted. That count
        /// minus 2, for black and one white region, is taken as the number of holes.
        /// </summary>
        private void calcula_features_holes()
        {
            int alto = imagen.Height ;
            int ancho=imagen.Width ;
            // Label map indexed [x, y]; 0 marks black, and white labels start at 1.
            int[,] imagen_etiquetada = new int[ancho,alto];
            // lista_equivalencias holds groups of labels known to touch; etiquetas_equivalentes is
            // reused for whichever group is being built or read.
            ArrayList etiquetas_equivalentes = new ArrayList();
            ArrayList lista_equivalencias = new ArrayList();
            ArrayList etiquetas_no_repetidas = new ArrayList();
            int numero_de_huecos;
            int etiquetaArriba=0 ;
            int etiquetaIzquierda=0;

            int num_etiqueta = 1;


            //Recorremos toda la imagen 
            for (int i = 0; i < alto; i++)
            {
                for (int j = 0; j < ancho; j++)
                {
                    
                    // Black pixels get 0, so they never join a white region and never take part in
                    // a label pair.
                    if (imagen_bw.GetPixel(j, i).Name == black)
                    {
                        imagen_etiquetada[j, i] = 0;
                    }
                    else
                    {
                        //comprovamos si existe el anterior
                        if ((i - 1) < 0) etiquetaArriba = 0;
                        else etiquetaArriba = imagen_etiquetada[j , i-1];

                        if ((j - 1) < 0) etiquetaIzquierda = 0;
                        else etiquetaIzquierda = imagen_etiquetada[j-1, i];



                        // A white pixel with no white neighbour above or to the left opens a new
                        // label, and one with a single such neighbour takes that neighbour's
                        // label. Diagonal neighbours are not checked, so white areas that touch
                        // only at a corner stay separate regions.
                        if ((etiquetaArriba == 0) && (etiquetaIzquierda==0))
                        {
                            imagen_etiquetada[j, i] = num_etiqueta;
                            num_etiqueta++;
                        }
                        else if( (etiquetaArriba != 0) && (etiquetaIzquierda == 0))
                        {
                            imagen_etiquetada[j, i] = etiquetaArriba ;
                        }
                        else if ((etiquetaArriba == 0) && (etiquetaIzquierda != 0))
                        {
                            imagen_etiquetada[j, i] = etiquetaIzquierda ;
                        }
                        else
                        {
                            // With both neighbours white the pixel takes the left label, and if
                            // the label above differs the two are recorded as equivalent.
                            imagen_etiquetada[j, i] = etiquetaIzquierda;
                            if (etiquetaArriba != etiquetaIzquierda)
                            {
                                //Si las etiquetas estan en el mismo grupo
                                int k = 0, p = 0;
                                bool guardado = false;
                                // The pair goes into the first group holding either label;
                                // !guardado ends the inner loop once it is added, so later groups
                                // are not searched.
                                for (; k < lista_equivalencias.Count; k++)
                                {
                                    for (p = 0; (p < ((ArrayList)lista_equivalencias[k]).Count) && (!guardado); p++)
                                    {
                                        if (((int)(((ArrayList)lista_equivalencias[k])[p]) == etiquetaArriba) && (!guardado))
                                        {
                                            ((ArrayList)lista_equivalencias[k]).Add(etiquetaIzquierda);
                                            guardado = true;
                                        }
                                        if (((int)(((ArrayList)lista_equivalencias[k])[p]) == etiquetaIzquierda) && (!guardado))
                                        {
                                            ((ArrayList)lista_equivalencias[k]).Add(etiquetaArriba );
                                            guardado = true;
                                        }
                                    }

                                }
                                //sino estaba en un grupo
                                if (!guardado)
                                {
                                    // Neither label is in a group yet, so the pair starts a new
                                    // group.
                                    etiquetas_equivalentes = new ArrayList();
                                    etiquetas_equivalentes.Add(etiquetaArriba);
                                    etiquetas_equivalentes.Add(etiquetaIzquierda);
                                    lista_equivalencias.Add(etiquetas_equivalentes);
                                }

                            }
                        }
                    }

                }

            }

            // Groups that share any label are folded into one, group k being absorbed by group p.
            // Duplicate labels inside a group can occur and do no harm, because only
            // membership is tested.
            bool unido = true;
            //Unimos las etiquetas equivalentes en un solo grupo
            for (int k = 0; k < lista_equivalencias.Count; k++)
            {
                // Each merge removes one group, so the folding ends after at most as many merges
                // as there were groups.
                for (int p = 0; p<lista_equivalencias.Count ; p++)
                {
                    if (p != k)
                    {
                        unido = false;
                        for (int e = 0; !unido && e < ((ArrayList)lista_equivalencias[k]).Count; e++)
                        {
                            for (int n = 0; !unido && n < ((ArrayList)lista_equivalencias[p]).Count; n++)
                            {
                                // Equals compares the boxed integers by value, whereas == on these
                                // object elements would compare references.
                                if (((ArrayList)lista_equivalencias[k])[e].Equals(((ArrayList)lista_equivalencias[p])[n]))
                                {
                                    for (int g = 0; g < ((ArrayList)lista_equivalencias[k]).Count; g++)
                                    {
                                        ((ArrayList)lista_equivalencias[p]).Add(((ArrayList)lista_equivalencias[k])[g]);
                                    }
                                    // ArrayList.Remove removes the first element equal to group k;
                                    // groups are separate objects compared by reference, so this
                                    // removes exactly group k.
                                    lista_equivalencias.Remove(lista_equivalencias[k]);
                                    unido = true;
                                    // El grupo que pasa al indice k se vuelve a comparar con todos
                                    p = lista_equivalencias.Count;
                                    k--;
                                }
                            }
                        }

                    }

                }

            }

            //Establecemos las etiquetas equivalentes
            for (int u = 0; u < alto; u++) 
            {
                for (int v = 0; v < ancho; v++)
                {
                    // Labels that appear in no group keep their own value, and black stays 0
                    // because 0 is never recorded in a group.
                    for (int o = 0; o < lista_equivalencias.Count; o++)
                    {
                        etiquetas_equivalentes = (ArrayList)lista_equivalencias[o];
                        for (int j = 0; j < etiquetas_equivalentes.Count; j++)
                        {
                            if ((int)etiquetas_equivalentes[j] == imagen_etiquetada[v, u])
                            {
                                imagen_etiquetada[v, u] = (int)etiquetas_equivalentes[0];
                            }
                        }
                    }
                }
            }

            //Obtenemos las etiquetas no repetidas
            for (int u = 0; u < alto; u++) 
            {
                for (int v = 0; v < ancho; v++)
                {
                    bool existe = false;
                    // Linear search over the labels already seen.
                    for (int o = 0; o < etiquetas_no_repetidas.Count && !existe; o++)
                    {
                        if (imagen_etiquetada[v, u] == (int)etiquetas_no_repetidas[o])
                        {
                            existe = true;
                        }
                    }
                    if (!existe)
                    {
                        etiquetas_no_repetidas.Add(imagen_etiquetada[v, u]);
                    }

                }
            }

            //Sacamos en numero de huecos 
            numero_de_huecos = etiquetas_no_repetidas.Count - 2;
            // Example: a ring on white gives labels 0, the outside and the inside, so 3 - 2 = 1
            // hole and features[6]; a plain stroke gives 2 - 2 = 0 and features[5]. Every white
            // region beyond the first counts, including parts of the background cut off by strokes
            // that reach the border. Two or more holes set neither flag, and an all-black or
            // all-white image gives -1 with neither flag set.
            numAgujeros = numero_de_huecos;
            if (numero_de_huecos == 0)
            {
                features[5] = true;


            }
            else if (numero_de_huecos == 1)
            {
                features[6] = true;

            }

        }

        #endregion

        #region calcula_features_perimeter

        /// <summary>
        /// Finds the first black pixel in raster order and walks around its shape with an
        /// 8-neighbour border follower for 500 steps, storing each visited pixel once, as an [x, y]
        /// ArrayList, in the order first visited; the resulting list goes to matriz_perimetro.
        /// </summary>
        private void calcula_features_perimeter()
        {
            ArrayList perimetro = new ArrayList();
            ArrayList coordenadas=new ArrayList();
            int direccion;
            int cont;
            int x;
            int i=0;
            bool buscando = false, continuar, repetido; 
            int alto = imagen.Height;
            int ancho = imagen.Width;

            buscando = true;
            i = 0;



            // The buscando flag ends both scan loops once a trace has begun, so only the first
            // shape met is traced.
            while (i < alto && buscando != false)
            {
                for (x = 0; x < ancho && buscando != false; x++)
                {
                    if (imagen_bw.GetPixel(x, i).Name == black)
                    {
                        coordenadas.Add(x);
                        coordenadas.Add(i);
                        perimetro.Add(coordenadas);

                        // Directions run clockwise from 0 = up to 7 = up-left, as laid out in the
                        // switch below. Starting at 2 makes the first search begin at 7 after the
                        // reversal; the pixels above and to the left of the first black pixel in
                        // raster order are all white, so the first step goes right or downward.
                        direccion = 2;
                        cont = 0;
                        int yArray = 0;
                        int xArray = 0;
                        int contador = 0;
                        // The walk does not stop on getting back to its start: the loop always
                        // runs 500 times, and revisited pixels add nothing because of the
                        // duplicate check.
                        while (contador < 500)
                        {
                            buscando = false;
                            contador++;
                            // Reverses the last move so that the search starts next to the pixel
                            // just left behind and turns clockwise from there.
                            if (direccion >= 4) direccion = direccion - 4;
                            else direccion = direccion + 4;
                            continuar = false;

                            // cont counts failed neighbour tests in a row and is reset only on a
                            // move. An isolated pixel fails all eight, and since cont stays at 8
                            // every later step does nothing, so the list holds only the start
                            // pixel.
                            while (continuar == false && cont < 8)
                            {
                                direccion = (direccion + 1) % 8;
                                switch (direccion)
                                {


                                    case 0: xArray = x; yArray = i - 1;
                                        break;

                                    case 1: xArray = x + 1; yArray = i - 1;
                                        break;

                                    case 2: xArray = x + 1; yArray = i;
                                        break;

                                    case 3: xArray = x + 1; yArray = i + 1;
                                        break;

                                    case 4: xArray = x; yArray = i + 1;
                                        break;

                                    case 5: xArray = x - 1; yArray = i + 1;
                                        break;

                                    case 6: xArray = x - 1; yArray = i;
                                        break;

                                    case 7: xArray = x - 1; yArray = i - 1;
                                        break;



                                }

                                // Un vecino fuera de la imagen cuenta como blanco
                                if (xArray >= 0 && yArray >= 0 && xArray < ancho && yArray < alto && imagen_bw.GetPixel(xArray, yArray).Name == black)
                                {
                                    coordenadas = new ArrayList(3);
                                    // The walk reuses x and i from the scan loops; buscando is
                                    // already false, so both scans stop once the trace ends
                                    // instead of resuming from the last traced pixel.
                                    x = xArray; i = yArray;
                                    coordenadas.Add(x); coordenadas.Add(i);

                                    repetido = false;
                                    // Linear check against every stored point, so each pixel
                                    // enters the list only once.
                                    for (int m = 0; m < perimetro.Count && !repetido; m++)
                                    {
                                        if (((int)(((ArrayList)perimetro[m])[0]) == x) && ((int)(((ArrayList)perimetro[m])[1]) == i))
                                        {
                                            repetido = true;
                                        }
                                    }
                                    if (!repetido)
                                    {
                                        perimetro.Add(coordenadas);
                                    }

                                    continuar = true;
                                    cont = 0;

                                }
                                else cont++;
                            }
                            
                        }
                    }
                    
                }
                i++;
                
            }
            // Also called when the image holds no black pixel; the list is then empty.
            matriz_perimetro(perimetro);
        } 

        #endregion

        #region depura_imagen

        /// <summary>
        /// Builds imagen_bw blank at the size of imagen, in a format that SetPixel can write, and
        /// sets every one of its pixels from imagen.
        /// </summary>
        private void depura_imagen()
        {            
            Color pixel;
            // This constructor creates a 32-bit ARGB bitmap, so black written here reads back with
            // the name held in black.
            imagen_bw = new Bitmap(imagen.Width, imagen.Height);
            for (int j = 0; j < imagen.Height; j++)
            {
                for (int i = 0; i < imagen.Width; i++)
                {
                    pixel = imagen.GetPixel(i, j);
                    // Replaces the colour with pure black or pure white before it is written.
                    depura_color(ref pixel);
                    imagen_bw.SetPixel(i, j, pixel);

                }

            }            
        }

        #endregion

        #region depura_color

        private void depura_color(ref Color color)
        {
            double blacki = Color.Black.GetBrightness();
            double whitei = Color.White.GetBrightness();            
            // The brightness of black is 0 and of white is 1, so the threshold is 0.5.
            double medio = (whitei + blacki) / 2;
            // GetBrightness is the HSL lightness, (max + min) / 2 of the RGB channels scaled to
            // 0..1, and ignores alpha. Example: pure red gives (1 + 0) / 2 = 0.5 and turns black;
            // gray 127 gives about 0.498 and turns black, while gray 128 gives about 0.502 and
            // turns white.
            double brillo = color.GetBrightness();
            if (brillo <= medio)
                color = Color.Black;
            else color = Color.White;
        }

        #endregion

        #endregion
    }
}
