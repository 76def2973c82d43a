/*
 * Wrapper view model with support info that lists its editable components and can clear them.
 */
using System.Collections.Generic;

namespace AlviVik.XAMLUtilities
{
    public interface IEditableViewModel : IWrapperViewModel, ISupportInfo
    {
        IEnumerable<object> EditableComponents { get; }

        void ClearEditableComponents();
    }
}
