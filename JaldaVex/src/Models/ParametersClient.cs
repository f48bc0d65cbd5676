/*
 * Key/value setting record whose Value is a string. LayerType and ValueType are also strings,
 * stored next to the usual id, Guid and timestamps.
 */
using System;

namespace JaldaVex.Models
{
    public class ParametersClient
    {
        public ParametersClient()
        {
        }

        public long Id { get; set; }

        public string Guid { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime LastModifiedDate { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }

        public string LayerType { get; set; }

        public string ValueType { get; set; }
    }
}
