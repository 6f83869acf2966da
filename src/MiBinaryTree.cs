/*
 * Wraps one MiTreeNode as a tree, and MiTreeNode keeps its two children as MiBinaryTree objects,
 * so trees and nodes alternate at every level; the root is stored unchecked and may be null.
 */
namespace pracPID
{
    public class MiBinaryTree
    {
        #region Atributos
        MiTreeNode nodo;
        #endregion

        #region Metodos

                
        
        #region constructor
        public MiBinaryTree(MiTreeNode nodo)
        {
            this.nodo = nodo;
        }           
        #endregion

        #region getMiTreeNode
        public MiTreeNode getMiTreeNode()
        {
            return nodo;
        }
        #endregion

        #region setMiTreeNode
        public void setMiTreeNode(MiTreeNode node)
        {
            nodo = node;
        }
        #endregion

        #endregion
    }
}
