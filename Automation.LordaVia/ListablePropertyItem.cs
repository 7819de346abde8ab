/*
 * Pairs a value with optional display text for list-style property editors, and builds such items
 * from a feature array or finds one by value.
 */
using System;

namespace Automation.LordaVia {
	public class ListablePropertyItem {

		private string m_display;
		private Object m_value;

		public ListablePropertyItem (object value, string display) {
			m_value = value;
			m_display = display;
		}
		public String Display {
			get {
				return m_display;
			}
		}
		public Object Value {
			get {
				return m_value;
			}
		}
		public override string ToString () {
			// Without display text the value's own string is shown, as for plain Int32 items.
			if (m_display == null) {
				return m_value.ToString();
			}
			return m_display;
		}
		static public ListablePropertyItem[] BuildItems (Object spted) {
            // Null, non-array and empty inputs all give null rather than an empty list.
            if (spted == null || !spted.GetType().IsArray) {
				return null;
			}
			Int32 length = ((Array)spted).Length;
			if (length == 0) {
				return null;
			}
			ListablePropertyItem[] items = new ListablePropertyItem[length];
            Type elemType = spted.GetType().GetElementType();
			if (elemType.IsEnum) {
				// Enum arrays are read as Int32[]; each item keeps the integer value, and its text
				// comes from AdxEnumToString given the enum type's name.
				Int32[] value = (Int32[])spted;
				for (Int32 i = 0; i < length; i++) {
					String display = LordaViaApi.AdxEnumToString(elemType.Name, value[i]);
					items[i] = new ListablePropertyItem(value[i], display);
				}
			} else if (elemType.Name == "Int32") {
				Int32[] value = (Int32[])spted;
				for (Int32 i = 0; i < length; i++) {
					items[i] = new ListablePropertyItem(value[i], null);
				}
			}
			return items;
		}

		static public ListablePropertyItem FindItem (ListablePropertyItem[] items, Object value) {
			for (Int32 i = 0; i < items.Length; i++) {
				// Matches on string form, so an item holding 3 matches a value whose ToString is
				// "3"; returns null when nothing matches.
				if (items[i].Value.ToString() == value.ToString()) {
					return items[i];
				}
			}
			return null;
		}
	}
}
