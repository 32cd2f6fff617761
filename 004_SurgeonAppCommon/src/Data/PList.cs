/*
 * Reads an XML property list into a string-keyed dictionary of dynamic values. Load clears the
 * instance and hands the children of the root plist/dict element to Parse. Parse reads them as
 * key/value pairs, and ParseValue turns each value element into a .NET value. A nested dict
 * becomes another PList and an array becomes a List<object>, and both recurse through ParseValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Data
{
	public class PList : Dictionary<string, dynamic> {
		public PList()
		{
		}

		public PList(string file)
		{
			Load(file);
		}

		public void Load(string file)
		{
			// Clearing first means loading a second file replaces the earlier contents instead of
			// merging with them.
			Clear ();
			XElement list = XDocument.Load (file).Element("plist").Element("dict");
			var element = list.Elements ();

			Parse (this, element);
		}

		void Parse(PList dict, IEnumerable<XElement> elements)
		{
			// Children are read two at a time: element i supplies the key text and element i+1 the
			// value. A dict with keys a and b therefore has four children, and the loop runs for i
			// = 0 and i = 2.
			for (int i = 0; i < elements.Count(); i += 2) {
				var keyElement = elements.ElementAt(i);
				var valueElement = elements.ElementAt (i + 1);
				dict [keyElement.Value] = ParseValue (valueElement);
			}

		}

		List<object> ParseArray(IEnumerable<XElement> elements)
		{
			List<object> array = new List<object> ();
			foreach (var elem in elements) {
				var value = ParseValue (elem);
				array.Add (value);
			}
			return array;
		}



		private object ParseValue(XElement val)
		{
			string name = val.Name.ToString();
				switch (name) {
				case "string":
					return val.Value;
				case "integer":
					return int.Parse (val.Value);
				case "real":
					// The invariant culture makes "1.5" parse the same way whatever the device's
					// regional settings are.
					return float.Parse (val.Value, CultureInfo.InvariantCulture);
				case "true":
					return true;
				case "false":
					return false;
				case "dict":
					var dict = new PList ();
					Parse (dict, val.Elements ());
					return dict;
				case "array":
					return ParseArray (val.Elements ());
				default:
				// Any other element name, such as date or data, stops the whole load with an
				// ArgumentException.
				throw new ArgumentException ("Unsupported");
				
			}
		}



	}




}
