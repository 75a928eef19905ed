/*
 * File models can reset themselves to default values and produce shallow copies of themselves.
 */
using Belrador.MVVM.Interfaces;

namespace Belrador.MVVM.Models
{
    public interface IFileModel<T> : IShallowCloneable<T>
    {
        void SetDefaultValues();
    }
}
