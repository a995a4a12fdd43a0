/*
 * Holds a pointer to a native model. Disposing, through the usual Dispose pattern, only sets that
 * pointer to null and makes no native call.
 */
using System;
using System.Windows.Forms;

namespace Velvovex
{
    public class Model : IDisposable
    {
        #region References to native objects

        unsafe private VelvovexCAD.Model* _nativeModel;
        
        unsafe public Model(VelvovexCAD.Model *nativeModel)
        {
            _nativeModel = nativeModel;
        }

        unsafe private void CloseModel()
        {
            // Clears the pointer only; no native call is made.
            _nativeModel = null;
        }
        #endregion

        #region Dispose 

        /// <summary>
        /// Virtual dispose method
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseModel();
            }
        }

        /// <summary>
        /// Public dispose method
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
