/*
 * Serializable root of a saved sequence whose XML type name is SequenceTable; all of its behaviour
 * comes from the generic base.
 */
using Belrador.MVVM.Models.Base;
using Norlanex.Modules.Sequence.Models;
using System;
using System.Xml.Serialization;

namespace Norlanex.Modules.Sequence.Models
{
    [Serializable]
    [XmlType(TypeName="SequenceTable")]
    public class SequenceModel : CollectionModelBase<SequenceCollection, SequenceItem>
    {
        public SequenceModel()
        { }
    }
}
