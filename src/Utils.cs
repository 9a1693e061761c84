using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace EvneLin
{
	// The game's utility functions: scene look-ups, random rolls, tweens, geometry, stats, numbers and colors.
	public static class Utils
	{
		// Every object of type T in the scene, inactive ones included.
		public static T[] FindSceneObjectsOfTypeAll<T>()
		{
			return Engine.AllOfType<T>(true).ToArray();
		}

		// Rolls an index with the chances as weights.
		public static int RollChance(float[] chances)
		{
			float roll = Random.Range(0f, chances.Sum());
			for(int i = 0; i < chances.Length; i++)
			{
				if(roll < chances[i]) return i;
				roll -= chances[i];
			}
			return chances.Length - 1;
		}

		// A random int between the two values of a [min, max] array, both included.
		public static int Random2_JsonIntArray(JsonData minMax)
		{
			if(!minMax.IsArray) return minMax.ToInt();
			return Random.Range(minMax[0].ToInt(), minMax[minMax.Count - 1].ToInt() + 1);
		}

		// count distinct random indexes below total.
		public static int[] GetRandomIndexes(int total, int count)
		{
			List<int> pool = Enumerable.Range(0, total).ToList();
			int[] result = new int[Mathf.Min(count, total)];
			for(int i = 0; i < result.Length; i++)
			{
				int pick = Random.Range(0, pool.Count);
				result[i] = pool[pick];
				pool.RemoveAt(pick);
			}
			return result;
		}

		// Plays the tweens forward or back, from their start when fromStart, waking their objects when activate.
		public static void PlayTweens(UITweener[] tweens, bool forward, bool fromStart = true, bool activate = false)
		{
			foreach(UITweener tween in tweens)
			{
				if(activate) tween.gameObject.SetActive(true);
				if(fromStart) tween.ResetToBeginning();
				tween.Play(forward);
			}
		}

		public static int GetUpgradeGold(int level, int priceBase, float priceRate)
		{
			return Mathf.RoundToInt(priceBase * Mathf.Pow(priceRate, level));
		}

		public static float AddStat(HeroStatId id, float statValue, float add)
		{
			return statValue + add;
		}

		// The angle in degrees, about z, of the direction from 'from' to target.
		public static float Get2DRotationToward(Vector3 target, Vector3 from)
		{
			return Mathf.Atan2(target.y - from.y, target.x - from.x) * Mathf.Rad2Deg;
		}

		// The two points at distance from a, perpendicular to the line a-b.
		public static Vector2[] CalcPerpendicularPoints2D(Vector2 a, Vector2 b, float distance)
		{
			Vector2 dir = (b - a).normalized;
			Vector2 perp = new Vector2(-dir.y, dir.x) * distance;
			return new Vector2[] { a + perp, a - perp };
		}

		public static Vector3 PointOnArc(float radius, float angle)
		{
			return new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)) * radius;
		}

		// Puts the new transform where the old one stood and hides the old one.
		public static void ReplaceTransformRef(ref Transform current, Transform next)
		{
			if(current == next) return;
			if(current != null)
			{
				next.SetParent(current.parent, false);
				next.localPosition = current.localPosition;
				next.SetSiblingIndex(current.GetSiblingIndex());
				current.gameObject.SetActive(false);
			}
			next.gameObject.SetActive(true);
			current = next;
		}

		// Adds an EventTrigger entry on go that calls action with param.
		public static void AddTriggerListener(GameObject go, EventTriggerType type, UnityAction<string> action, string param)
		{
			AddTriggerListener(go, type, () => action(param));
		}

		public static void AddTriggerListener(GameObject go, EventTriggerType type, UnityAction action)
		{
			EventTrigger trigger = go.GetOrAddComponent<EventTrigger>();
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = type;
			entry.callback.AddListener(data => action());
			trigger.triggers.Add(entry);
		}

		// A number in a few characters: 950, 1.2K, 34.5M, 6B.
		public static string GetCompactNumber(float value)
		{
			string[] suffixes = { "", "K", "M", "B" };
			int i = 0;
			while(Mathf.Abs(value) >= 1000f && i < suffixes.Length - 1)
			{
				value /= 1000f;
				i++;
			}
			return (i == 0 ? Mathf.FloorToInt(value).ToString() : value.ToString("0.#", CultureInfo.InvariantCulture)) + suffixes[i];
		}

		// An opaque color from its hex code, "RRGGBB" or "#RRGGBB".
		public static Color HexToRGB(string hex)
		{
			int rgb = System.Convert.ToInt32(hex.TrimStart('#'), 16);
			return new Color((rgb >> 16 & 255) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f);
		}

		// The tint's hue with the color's alpha.
		public static Color TintColor(Color color, Color tint)
		{
			return new Color(tint.r, tint.g, tint.b, color.a);
		}
	}
}
