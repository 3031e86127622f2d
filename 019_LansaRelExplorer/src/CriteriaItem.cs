using System;

using LansaRel.Core;

namespace LansaRel.Explorer
{
	/// <summary>
	/// One property condition of a search: the property (AttributeItem), the condition and its
	/// value(s).
	/// </summary>
	internal class CriteriaItem : AttributeItem
	{
		public CriteriaCondition Condition;
		public object Value;
		public object ToValue;

		public CriteriaItem(AttributeItem attribute, object value, object toValue, int conditionIndex)
			: base(attribute.PeerIdx, attribute.SchemaIdx, attribute.PropIdx, attribute.PropType)
		{
			Condition = new CriteriaCondition(PropType, conditionIndex);
			Value = value;
			ToValue = toValue;
		}

		public CriteriaItem(int peerIdx, int schemaIdx, int propIdx, object value, object toValue, CriteriaCondition condition)
			: base(peerIdx, schemaIdx, propIdx, PropTypeOf(peerIdx, schemaIdx, propIdx))
		{
			Condition = condition;
			Value = value;
			ToValue = toValue;
		}

		/// <summary>
		/// The property has exactly this value (the value of a view-by folder).
		/// </summary>
		public CriteriaItem(int peerIdx, int schemaIdx, int propIdx, string value)
			: base(peerIdx, schemaIdx, propIdx, PropTypeOf(peerIdx, schemaIdx, propIdx))
		{
			Condition = new CriteriaCondition(PropType, CriteriaConditions.ExactlyIndexOf(PropType));
			Value = value;
			ToValue = null;
		}

		private static eSchemaPropSpecType PropTypeOf(int peerIdx, int schemaIdx, int propIdx)
		{
			ESchema schema = (ESchema)EPeers.GetPeer(peerIdx).Schemas[schemaIdx];
			return ((Schema.PropSpec)schema.Properties[propIdx]).Type;
		}

		/// <summary>
		/// The property's label as the criteria list shows it.
		/// </summary>
		public string AttributeStringLabel
		{
			get { return base.ToString(); }
		}

		/// <summary>
		/// "Schema:Property condition value [and value]".
		/// </summary>
		public override string ToString()
		{
			string text = AttributeStringLabel + " " + Condition.ToString();
			if (Condition.HasValue && Value != null)
				text += " " + (Value is DateTime ? ((DateTime)Value).ToShortDateString() : Value.ToString());
			if (Condition.HasToValue && ToValue != null)
				text += " " + RC.SearchDialog.And + " " + (ToValue is DateTime ? ((DateTime)ToValue).ToShortDateString() : ToValue.ToString());
			return text;
		}
	}

	/// <summary>
	/// The conditions a property type offers, by index, as CriteriaCondition and
	/// SearchData.RDQL number them: text (contains, is exactly, doesn't contain, is empty), yes/no
	/// and true/false (yes, no), numbers (equals, not equal, at most, at least, more than, less
	/// than, between) and dates (yesterday ... on or before, between).
	/// </summary>
	internal class CriteriaConditions
	{
		private static bool IsYesNo(eSchemaPropSpecType type)
		{
			return type == eSchemaPropSpecType.YesNo;
		}

		private static bool IsTrueFalse(eSchemaPropSpecType type)
		{
			return type == eSchemaPropSpecType.TrueFalse;
		}

		private static bool IsNumber(eSchemaPropSpecType type)
		{
			return type == eSchemaPropSpecType.Number || type == eSchemaPropSpecType.Number;
		}

		private static bool IsDate(eSchemaPropSpecType type)
		{
			return type == eSchemaPropSpecType.DateTime || type == eSchemaPropSpecType.DateTime;
		}

		private static string[] ConditionsOf(eSchemaPropSpecType type)
		{
			if (IsYesNo(type))
				return new string[] { RC.SearchDialog.IsYes, RC.SearchDialog.IsNo };
			if (IsTrueFalse(type))
				return new string[] { RC.SearchDialog.IsTrue, RC.SearchDialog.IsFalse };
			if (IsNumber(type))
				return new string[] { RC.SearchDialog.Equal, RC.SearchDialog.NotEqual, RC.SearchDialog.IsAtMost,
					RC.SearchDialog.IsAtLeast, RC.SearchDialog.MoreThan, RC.SearchDialog.LessThan, RC.SearchDialog.IsBetween };
			if (IsDate(type))
				return new string[] { RC.SearchDialog.Yesterday, RC.SearchDialog.Today, RC.SearchDialog.Tomorrow,
					RC.SearchDialog.Last7Days, RC.SearchDialog.Next7Days, RC.SearchDialog.LastWeek, RC.SearchDialog.ThisWeek,
					RC.SearchDialog.NextWeek, RC.SearchDialog.LastMonth, RC.SearchDialog.ThisMonth, RC.SearchDialog.NextMonth,
					RC.SearchDialog.On, RC.SearchDialog.OnOrAfter, RC.SearchDialog.OnOrBefore, RC.SearchDialog.IsBetween };
			return new string[] { RC.SearchDialog.Contains, RC.SearchDialog.Exactly, RC.SearchDialog.NotContains, RC.SearchDialog.IsEmpty };
		}

		public static int CountOf(eSchemaPropSpecType type)
		{
			return ConditionsOf(type).Length;
		}

		public static string GetCriteriaConditionStringOf(eSchemaPropSpecType type, int index)
		{
			string[] conditions = ConditionsOf(type);
			return index >= 0 && index < conditions.Length ? conditions[index] : "";
		}

		/// <summary>
		/// The "has exactly this value" condition of a type: is exactly, equals or on.
		/// </summary>
		public static int ExactlyIndexOf(eSchemaPropSpecType type)
		{
			if (IsNumber(type))
				return 0;
			if (IsDate(type))
				return 11;
			return 1;
		}
	}
}
