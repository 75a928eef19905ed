/*
 * Builds a view over a new empty list, wraps it in a WeakReference and reads back its Target.
 */
using System;
using System.Collections.Generic;

namespace Belrador.Common.Modules.CollectionView
{
    class TestWeakRef
    {
        #region Public Methods

        public void Test()
        {
            object tt = new WeakReference(new ListCollectionViewExtended(new List<string>())).Target;
        }

        #endregion Public Methods
    }
}
