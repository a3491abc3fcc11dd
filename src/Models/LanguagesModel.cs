/*
 * An empty Catel model with no properties of its own; it only supports construction and
 * serialization.
 */
using System;
using System.Runtime.Serialization;
using Catel.Data;

namespace RalleVan.Models
{
    [Serializable]
    public class LanguagesModel : ModelBase
    {
        public LanguagesModel()
        {

        }

        protected LanguagesModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
