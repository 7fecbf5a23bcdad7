/*
 * Integer counterpart of RangeFloat, with the same ordering rule in its setters and the same JSON
 * keys. Unlike RangeFloat, Contains treats Maximum as exclusive.
 */
using UnityEngine;

using PelviVio.Debug;

using PelviVio.Serialization;

namespace PelviVio.Types
{
    [System.Serializable]
	public struct RangeInt : IJsonSerializable
	{
		[SerializeField] private int m_Minimum;

		[SerializeField] private int m_Maximum;

		public int Minimum
		{
			get { return m_Minimum; }
			set
			{
				m_Minimum = value;
				if (Maximum < Minimum)
				{
					Maximum = Minimum;
				}
			}
		}
		public int Maximum
		{
			get { return m_Maximum; }
			set
			{
				m_Maximum = value;
				if (Minimum > Maximum)
				{
					Minimum = Maximum;
				}
			}
		}

		public int Length
		{
			get { return Maximum - Minimum; }
		}

		public RangeInt(int minimum, int maximum)
		{
			m_Minimum = minimum;
			m_Maximum = maximum;
		}

		void IJsonSerializable.FromJsonElement(JsonElement element)
		{
			Assert.IsNotNull(element);

			JsonObject json = element.AsJsonObject();

			// Uses the same setter order as RangeFloat, so an inverted min/max pair collapses to
			// the stored max.
			Minimum = json["min"].AsInt();
			Maximum = json["max"].AsInt();
		}

		JsonElement IJsonSerializable.ToJsonElement(JsonPool pool)
		{
			Assert.IsNotNull(pool);

			JsonObject json = pool.GetObject();

			JsonPrimitive min = pool.GetPrimitive();
			JsonPrimitive max = pool.GetPrimitive();

			min.SetValue(Minimum);
			max.SetValue(Maximum);

			json.Add("min", min);
			json.Add("max", max);

			return json;
		}

		public bool Contains(int value)
		{
			// Half-open: for [0, 4], 4 counts as outside, even though Clamp below can return it.
			return (value >= Minimum && value < Maximum);
		}

		public int Repeat(int value)
		{
			// Computed in float and truncated back to int: for [0, 4], 5 becomes 1.
			return (int)Mathf.Repeat(value - Minimum, Length) + Minimum;
		}

		public int Clamp(int value)
		{
			return Mathf.Clamp(value, Minimum, Maximum);
		}

		public int PingPong(int value)
		{
			// For [0, 3], 4 gives Mathf.PingPong(4, 3) = 2, so values bounce between Minimum and
			// Maximum.
			return (int)Mathf.PingPong(value - Minimum, Length) + Minimum;
		}

		public override string ToString()
		{
			return "Min: " + Minimum + ", Max: " + Maximum;
		}
	}
}
