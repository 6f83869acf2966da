using System;
using System.Collections;

namespace pracPID
{
    /// <summary>
    /// Ejemplo de la libreria: calcula las features de cada imagen dada y las reparte en un arbol
    /// partido por un flag.
    /// </summary>
    class Programa
    {
        #region Atributos
        // Flag por el que se parte el arbol: 6, la imagen tiene un agujero
        const int featureDivision = 6;
        #endregion

        #region Metodos

        #region Main
        static int Main(string[] args)
        {
            if (args.Length < 2 || args.Length % 2 != 0)
            {
                Console.WriteLine("Uso: Ejemplo.exe imagen clase [imagen clase ...]");
                return 1;
            }
            ArrayList muestras = new ArrayList();
            ArrayList conFeature = new ArrayList();
            ArrayList sinFeature = new ArrayList();
            for (int i = 0; i < args.Length; i += 2)
            {
                MiBitmap muestra = new MiBitmap(args[i], args[i + 1], true);
                muestras.Add(muestra);
                Console.WriteLine("{0}: clase {1}", muestra.getPath(), muestra.getClase());
                Console.WriteLine("  contactosX {0}, contactosY {1}, agujeros {2}, ptosFinales {3}, ptosArbol {4}",
                    muestra.getNumContactosX(), muestra.getNumContactosY(), muestra.getNumAgujeros(),
                    muestra.getNumPtosFinales(), muestra.getNumPtosArbol());
                string flags = "";
                for (int f = 0; f < 32; f++)
                    flags += muestra.getFeature(f) ? "1" : "0";
                Console.WriteLine("  flags 0-31: {0}", flags);
                if (muestra.getFeature(featureDivision))
                    conFeature.Add(muestra);
                else
                    sinFeature.Add(muestra);
            }

            //Colgamos las muestras del arbol, un hijo con el flag y otro sin el
            MiBinaryTree arbol = new MiBinaryTree(new MiTreeNode(
                new MiBinaryTree(new MiTreeNode(conFeature, featureDivision)),
                new MiBinaryTree(new MiTreeNode(sinFeature, featureDivision)),
                muestras, featureDivision));
            MiTreeNode raiz = arbol.getMiTreeNode();
            Console.WriteLine("Arbol partido por el flag {0}", raiz.getFeature());
            Console.WriteLine("  con el flag: {0}", clases(raiz.getHizoIzdo().getMiTreeNode()));
            Console.WriteLine("  sin el flag: {0}", clases(raiz.getHijoDcho().getMiTreeNode()));
            return 0;
        }
        #endregion

        #region clases
        // Las clases de las muestras de un nodo
        static string clases(MiTreeNode nodo)
        {
            string texto = "";
            foreach (MiBitmap muestra in nodo.getInfo())
                texto += muestra.getClase() + " ";
            return texto.Trim();
        }
        #endregion

        #endregion
    }
}
