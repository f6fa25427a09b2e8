using System;

namespace Common
{
    /// <summary>
    /// LabelValue
    /// </summary>
    /// <remarks>
    /// The value of a policy label (or of a device item), kept as a string with its contents and value types.
    /// </remarks>
    public class LabelValue
    {
        public ItemId ItemId { get; set; }
        public ValueContentsType ValueContents { get; set; }
        public ValueTypeType ValueType { get; set; }
        public string Value { get; set; }

        public LabelValue() : this(ValueContentsType.unknown, ValueTypeType.unknown)
        {
        }

        public LabelValue(ValueContentsType valueContents, ValueTypeType valueType)
        {
            this.ItemId = new ItemId();
            this.ValueContents = valueContents;
            this.ValueType = valueType;
            this.Value = String.Empty;
        }

        /// <summary>
        /// Copy Constructor for LabelValue
        /// </summary>
        public LabelValue(LabelValue o)
        {
            this.ItemId = o.ItemId;
            this.ValueContents = o.ValueContents;
            this.ValueType = o.ValueType;
            this.Value = o.Value;
        }

        public virtual string ValueAsString()
        {
            return Value;
        }

        public virtual int ValueAsInt()
        {
            return Int32.Parse(Value);
        }

        public virtual bool ValueAsBool()
        {
            return Boolean.Parse(Value);
        }
    }

    /// <summary>
    /// RecommendationAction
    /// </summary>
    /// <remarks>
    /// One action of a recommendation: the value to set on the device and the value the device had.
    /// </remarks>
    public class RecommendationAction
    {
        public LabelValue ActionValue { get; set; }
        public LabelValue OriginalValue { get; set; }
    }
}
