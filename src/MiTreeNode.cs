/*
 * Holds a node's two child trees, an integer feature index and an ArrayList of data. The children
 * are MiBinaryTree wrappers, so each child tree holds its own node or none. The constructors that
 * take a list, and setInfo, keep a shallow copy of the list they receive, while getInfo hands out
 * the stored list itself.
 */
using System.Collections;

namespace pracPID
{
    public class MiTreeNode
    {
        #region Atributos
        private MiBinaryTree hijoIzdo;
        private MiBinaryTree hijoDcho;
        /// <summary>
        /// Left at 0 by the empty constructor, which sets no index.
        /// </summary>
        private int feature;
        /// <summary>
        /// Copied on entry, but ArrayList.Clone is shallow, so the elements stay shared with the
        /// caller's list.
        /// </summary>
        private ArrayList info;
        #endregion

        #region Metodos

        #region contructores
        
        //Constructor Vacio
        public MiTreeNode()
        {
            hijoIzdo = null;
            hijoDcho = null;            
            info = null;
        }
        //Constructor
        public MiTreeNode(MiBinaryTree hijoIzdo, MiBinaryTree hijoDcho, ArrayList info, int indice_feature)
        {
            this.hijoIzdo = hijoIzdo;
            this.hijoDcho = hijoDcho;
            // info must not be null here, because Clone is called on it; the child trees are
            // stored as given.
            this.info = info.Clone() as ArrayList;
            this.feature = indice_feature;
        }
        //Constructor
        public MiTreeNode(ArrayList info, int indice_feature)
        {
            hijoIzdo = null;
            hijoDcho = null;            
            this.info = info.Clone() as ArrayList;
            feature = indice_feature;
        }

        #endregion

        #region getHizoIzdo
        //regresa hijo izquierdo
        public MiBinaryTree getHizoIzdo()
        {
            return this.hijoIzdo;
        }
        #endregion

        #region getHijoDcho
        //regresa hijo der
        public MiBinaryTree getHijoDcho()
        {
            return this.hijoDcho;
        }
        #endregion

        #region setHijoIzdo
        //asiga hijoIzdo
        public void setHijoIzdo(MiBinaryTree hijoIzdo)
        {
            this.hijoIzdo = hijoIzdo;
        }
        #endregion

        #region setHijoDcho
        //asigna hijoDerecho
        public void setHijoDcho(MiBinaryTree hijoDcho)
        {
            this.hijoDcho = hijoDcho;
        }
        #endregion

        #region getInfo

        //Retorna el ArrayList info
        public ArrayList getInfo()
        {
            // Returns the stored list, so edits made through it change the node.
            return info;
        }

        #endregion

        #region setInfo

        //Asigna nueva info
        public void setInfo(ArrayList nuevaInfo)
        {
            // Unlike the constructors, this accepts null and stores it as null.
            this.info = nuevaInfo == null ? null : nuevaInfo.Clone() as ArrayList;
        }

        #endregion

        #region getFeature 
        public int getFeature()
        {
            return feature;
        }
        #endregion

        #region setFeature
        public void setFeature(int feat)
        {
            this.feature = feat;
        }
        #endregion

        #endregion
    }
}
