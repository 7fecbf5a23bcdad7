/*
 * A seeded random source that runs on Unity's global generator but keeps its own seed. Each draw
 * saves the global Random.seed, installs m_Seed, draws, stores the seed Unity then reports back
 * into m_Seed, and restores the global seed. The global seed is left as it was, and this instance
 * resumes from its own stored value. Only the seed is serialized, so a save records the point the
 * sequence has reached. Every draw method repeats this save, swap and restore pattern inline.
 */
using UnityEngine;

using PelviVio.Debug;

using PelviVio.Serialization;

namespace PelviVio.Types
{
    [System.Serializable]
	public class RetroRandom : IJsonSerializable
	{
		[SerializeField] private int m_Seed;

		public int Seed
		{
			get { return m_Seed; }
			set { m_Seed = value; }
		}

		public float Value
		{
			get
			{
				int templateRandom = Random.seed;
				
				Random.seed = m_Seed;

				float value = Random.value;

				m_Seed = Random.seed;

				Random.seed = templateRandom;

				return value;
			}
		}

		/// <summary>
		/// The unit helpers draw from the same stored seed as every other method, so calling them
		/// advances the same sequence.
		/// </summary>
		public Vector2 OnUnitCircle
		{
			get { return PointOnCircle(1.0f); }
		}

		public Vector3 OnUnitSphere
		{
			get { return PointOnSphere(1.0f); }
		}

		public Vector2 InUnitCircle
		{
			get { return PointInCircle(0.0f, 1.0f); }
		}

		public Vector3 InUnitSphere
		{
			get { return PointInSphere(0.0f, 1.0f); }
		}

		/// <summary>
		/// Seeds from the global generator; the integer Random.Range excludes int.MaxValue.
		/// </summary>
		public RetroRandom() : this(Random.Range(int.MinValue, int.MaxValue))
		{
		}

		public RetroRandom(int seed)
		{
			m_Seed = seed;
		}

		void IJsonSerializable.FromJsonElement(JsonElement element)
		{
			Assert.IsNotNull(element);

			// The seed is read and written as a bare JSON number, not an object as in the range
			// types.
			m_Seed = element.AsInt();
		}

		JsonElement IJsonSerializable.ToJsonElement(JsonPool pool)
		{
			Assert.IsNotNull(pool);

			JsonPrimitive seed = pool.GetPrimitive();

			seed.SetValue(m_Seed);

			return seed;
		}

		public int Range(RangeInt range)
		{
			return Range(range.Minimum, range.Maximum);
		}

		public int Range(int min, int max)
		{
			int templateRandom = Random.seed;

			Random.seed = m_Seed;

			// Unity's integer overload excludes max, so Range(0, 3) yields 0, 1 or 2; the float
			// overload below includes both ends.
			int value = Random.Range(min, max);

			m_Seed = Random.seed;

			Random.seed = templateRandom;

			return value;
		}

		public float Range(RangeFloat range)
		{
			return Range(range.Minimum, range.Maximum);
		}

		public float Range(float min, float max)
		{
			int templateRandom = Random.seed;

			Random.seed = m_Seed;

			float value = Random.Range(min, max);

			m_Seed = Random.seed;

			Random.seed = templateRandom;

			return value;
		}

		public Vector2 PointInCircle(RangeFloat range)
		{
			return PointInCircle(range.Minimum, range.Maximum);
		}

		public Vector2 PointInCircle(float inner, float outer)
		{
			int templateRandom = Random.seed;
			
			Random.seed = m_Seed;

			// The radius is drawn before the angle, and that order decides which values a given
			// stored seed produces.
			float radius = Random.Range(inner, outer);
			float angle = Random.Range(0.0f, 2 * Mathf.PI);

			m_Seed = Random.seed;

			Random.seed = templateRandom;
			
			return new Vector2(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle));
		}

		public Vector2 PointOnCircle(float radius)
		{
			int templateRandom = Random.seed;
			
			Random.seed = m_Seed;

			float angle = Random.Range(0.0f, 2 * Mathf.PI);

			m_Seed = Random.seed;

			Random.seed = templateRandom;
			
			return new Vector2(radius * Mathf.Cos(angle), radius * Mathf.Sin(angle));
		}

		public Vector3 PointInSphere(RangeFloat range)
		{
			return PointInSphere(range.Minimum, range.Maximum);
		}

		public Vector3 PointInSphere(float inner, float outer)
		{
			int templateRandom = Random.seed;
			
			Random.seed = m_Seed;
			
			float radius = Random.Range(inner, outer);
			
			// A random rotation applied to forward gives a random direction, which is then scaled
			// by the drawn radius.
			Quaternion rotation = Random.rotation;

			m_Seed = Random.seed;

			Random.seed = templateRandom;

			return rotation * Vector3.forward * radius;
		}

		public Vector3 PointOnSphere(float radius)
		{
			int templateRandom = Random.seed;
			
			Random.seed = m_Seed;
			
			Quaternion rotation = Random.rotation;

			m_Seed = Random.seed;

			Random.seed = templateRandom;

			return rotation * Vector3.forward * radius;
		}

		public override string ToString()
		{
			return "Seed: " + m_Seed;
		}
	}
}
