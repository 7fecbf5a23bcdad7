/*
 * A serializable float interval with clamping, wrapping, ping-ponging and interpolation. Its
 * property setters keep Minimum no greater than Maximum, but the constructor writes the fields
 * directly, so new RangeFloat(5, 2) stays inverted until a property is set.
 */
using UnityEngine;

using PelviVio.Debug;

using PelviVio.Serialization;

namespace PelviVio.Types
{
    [System.Serializable]
	public struct RangeFloat : IJsonSerializable
	{
		[SerializeField] private float m_Minimum;

		[SerializeField] private float m_Maximum;

		public float Minimum
		{
			get { return m_Minimum; }
			set
			{
				m_Minimum = value;
				// Raising the minimum past the maximum drags the maximum up with it; the nested
				// setter's own check then finds them equal and stops.
				if (Maximum < Minimum)
				{
					Maximum = Minimum;
				}
			}
		}
		public float Maximum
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

		public float Length
		{
			get { return Maximum - Minimum; }
		}

		public RangeFloat(float minimum, float maximum)
		{
			m_Minimum = minimum;
			m_Maximum = maximum;
		}

		void IJsonSerializable.FromJsonElement(JsonElement element)
		{
			Assert.IsNotNull(element);

			JsonObject json = element.AsJsonObject();

			// Assigned through the setters in this order, so a stored min of 5 and max of 2 on a
			// default range give [2, 2]: the minimum first pushes the maximum to 5, then the
			// maximum pulls the minimum down to 2.
			Minimum = json["min"].AsFloat();
			Maximum = json["max"].AsFloat();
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

		public bool Contains(float value)
		{
			return (value >= Minimum && value <= Maximum);
		}

		public float Repeat(float value)
		{
			// Wraps into the range: for [2, 5], 7 becomes Mathf.Repeat(5, 3) + 2 = 4.
			return Mathf.Repeat(value - Minimum, Length) + Minimum;
		}

		public float Clamp(float value)
		{
			return Mathf.Clamp(value, Minimum, Maximum);
		}

		public float PingPong(float value)
		{
			return Mathf.PingPong(value - Minimum, Length) + Minimum;
		}

		public float ValueAtTime(float time)
		{
			return Mathf.Lerp(Minimum, Maximum, time);
		}

		public float ValueAtStep(int step, int stepCount)
		{
			// Fewer than two steps have no spacing, so the midpoint is returned. For [0, 10] with
			// 5 steps, step 2 gives 2 / 4 = 0.5, which is 5.
			if (stepCount <= 1)
			{
				return ValueAtTime(0.5f);
			}

			step = Mathf.Clamp(step, 0, stepCount);

			return ValueAtTime((float)step / (float)(stepCount - 1));
		}

		public override string ToString()
		{
			return "Min: " + Minimum + ", Max: " + Maximum;
		}
	}
}
