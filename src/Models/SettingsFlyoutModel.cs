/*
 * An empty Catel model with no properties; it only provides a public constructor and the
 * serialization constructor.
 */
using System;
using System.Runtime.Serialization;
using Catel.Data;

namespace RalleVan.Models
{
    [Serializable]
    public class SettingsFlyoutModel : ModelBase
    {
        public SettingsFlyoutModel()
        {

        }

        protected SettingsFlyoutModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
