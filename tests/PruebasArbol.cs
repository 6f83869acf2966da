/*
 * Builds a root holding both samples and split on flag 6, with the ring's list in the left child
 * and the bar's in the right. It then checks that each root sample, routed by its own flag,
 * reaches a child holding exactly that sample.
 */
using System.Collections;
using Xunit;

namespace pracPID
{
    public class PruebasArbol
    {
        [Fact]
        public void El_arbol_reparte_las_muestras_por_un_flag()
        {
            MiBitmap o = PruebasMiBitmap.carga(PruebasMiBitmap.dibuja(PruebasMiBitmap.anillo()), "O", true);
            MiBitmap uno = PruebasMiBitmap.carga(PruebasMiBitmap.dibuja(PruebasMiBitmap.barra(2, 13)), "1", true);
            ArrayList con = new ArrayList { o }, sin = new ArrayList { uno };
            MiBinaryTree arbol = new MiBinaryTree(new MiTreeNode(
                new MiBinaryTree(new MiTreeNode(con, 6)), new MiBinaryTree(new MiTreeNode(sin, 6)),
                new ArrayList { o, uno }, 6));
            // El nodo guarda una copia de la lista
            con.Clear();

            foreach (MiBitmap muestra in arbol.getMiTreeNode().getInfo())
            {
                MiTreeNode raiz = arbol.getMiTreeNode();
                // A set flag sends the sample left through getHizoIzdo, otherwise right.
                MiBinaryTree hijo = muestra.getFeature(raiz.getFeature()) ? raiz.getHizoIzdo() : raiz.getHijoDcho();
                Assert.Equal(new ArrayList { muestra }, hijo.getMiTreeNode().getInfo());
            }
        }
    }
}
