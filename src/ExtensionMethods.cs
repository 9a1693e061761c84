/*
 * JsonData reads in this file are lenient. Each of ToInt, ToLong, ToFloat and ToBool tries the
 * JSON kinds in turn and, for null or an unreadable value, gives 0 or false instead of throwing,
 * so config and database values can be read without first checking their kind. The key and index
 * helpers share the object's key order, so each undoes the other. The remaining members are small
 * generic, component and formatting helpers that stand alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

// The game's extension methods: JsonData reads and edits, membership tests, and small component helpers.
public static class ExtensionMethods
{
	/// <summary>
	/// Doubles are truncated toward zero (2.9 gives 2, -2.9 gives -2), and true and false give 1
	/// and 0. Arrays, objects and strings that are not whole numbers give 0.
	/// </summary>
	public static int ToInt(this JsonData data)
	{
		if(data == null) return 0;
		if(data.IsInt) return (int)data;
		if(data.IsLong) return (int)(long)data;
		if(data.IsDouble) return (int)(double)data;
		if(data.IsBoolean) return (bool)data ? 1 : 0;
		int result;
		return data.IsString && int.TryParse((string)data, out result) ? result : 0;
	}

	/// <summary>
	/// Unlike ToInt, this has no boolean branch, so true and false both give 0 here.
	/// </summary>
	public static long ToLong(this JsonData data)
	{
		if(data == null) return 0;
		if(data.IsLong) return (long)data;
		if(data.IsInt) return (int)data;
		if(data.IsDouble) return (long)(double)data;
		long result;
		return data.IsString && long.TryParse((string)data, out result) ? result : 0;
	}

	/// <summary>
	/// Strings are parsed with the invariant culture, so "1.5" reads as 1.5 whatever the device's
	/// locale, while "1,5" fails and gives 0.
	/// </summary>
	public static float ToFloat(this JsonData data)
	{
		if(data == null) return 0f;
		if(data.IsDouble) return (float)(double)data;
		if(data.IsInt) return (int)data;
		if(data.IsLong) return (long)data;
		float result;
		return data.IsString && float.TryParse((string)data, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result) ? result : 0f;
	}

	/// <summary>
	/// Any nonzero number is true. A string is true only when it is "true" in any letter case, so
	/// the string "1" is false.
	/// </summary>
	public static bool ToBool(this JsonData data)
	{
		if(data == null) return false;
		if(data.IsBoolean) return (bool)data;
		if(data.IsInt || data.IsLong || data.IsDouble) return data.ToFloat() != 0f;
		return data.IsString && ((string)data).ToLower() == "true";
	}

	// The key of the entry at index in an object.
	public static string GetKeyByIndex(this JsonData data, int index)
	{
		// Keys are walked in their stored order, and an index past the last key throws.
		return data.Keys.ElementAt(index);
	}

	// The index of the entry with key in an object, -1 when there is none.
	public static int GetIndexByKey(this JsonData data, string key)
	{
		// Keys are counted in the same order GetKeyByIndex walks them, so
		// GetKeyByIndex(GetIndexByKey(k)) gives back k.
		int i = 0;
		foreach(string k in data.Keys)
		{
			if(k == key) return i;
			i++;
		}
		return -1;
	}

	// Whether an array holds this string.
	public static bool ContainsString(this JsonData data, string value)
	{
		if(data == null || !data.IsArray) return false;
		for(int i = 0; i < data.Count; i++)
		{
			// Elements are compared by their ToString text, and null elements are skipped.
			if(data[i] != null && data[i].ToString() == value) return true;
		}
		return false;
	}

	// Adds amount to the int at key, or sets it when the key is not there.
	public static void AddOrSetInt(this JsonData data, string key, int amount)
	{
		// The old value goes through ToInt, so a non-numeric value counts as 0. For example, "abc"
		// plus 3 stores 3.
		data[key] = data.ContainsKey(key) ? data[key].ToInt() + amount : amount;
	}

	public static string[] ToArrayString(this JsonData data)
	{
		string[] result = new string[data.Count];
		for(int i = 0; i < data.Count; i++)
		{
			result[i] = data[i].ToString();
		}
		return result;
	}

	public static string ToFormatedJson(this JsonData data)
	{
		JsonWriter writer = new JsonWriter();
		writer.PrettyPrint = true;
		data.ToJson(writer);
		return writer.ToString();
	}

	/// <summary>
	/// The copy is deep, made by writing the data to JSON text and parsing it again, so edits to
	/// the clone never reach the original.
	/// </summary>
	public static JsonData CloneDataFull(this JsonData data)
	{
		return JsonMapper.ToObject(data.ToJson());
	}

	public static int GetRandomIndex(this JsonData data)
	{
		// The int overload of Random.Range leaves out its upper bound, so the result runs from 0
		// to Count - 1.
		return UnityEngine.Random.Range(0, data.Count);
	}

	public static T GetRandomELement<T>(this T[] array)
	{
		return array[UnityEngine.Random.Range(0, array.Length)];
	}

	/// <summary>
	/// For example, 3.In(1, 2, 3) is true and 4.In(1, 2, 3) is false.
	/// </summary>
	public static bool In<T>(this T value, params T[] set)
	{
		return set.Contains(value);
	}

	public static bool In<T>(this T[] array, T value)
	{
		return array.Contains(value);
	}

	public static void AddOrSet<K, V>(this Dictionary<K, V> dict, K key, V value)
	{
		dict[key] = value;
	}

	/// <summary>
	/// When a key is in both dictionaries, the value from other wins.
	/// </summary>
	public static void Merge<K, V>(this Dictionary<K, V> dict, Dictionary<K, V> other)
	{
		foreach(KeyValuePair<K, V> pair in other)
		{
			dict[pair.Key] = pair.Value;
		}
	}

	public static T GetOrAddComponent<T>(this GameObject go) where T : Component
	{
		T c = go.GetComponent<T>();
		return c != null ? c : go.AddComponent<T>();
	}

	public static RectTransform rectTransform(this Component component)
	{
		return component.GetComponent<RectTransform>();
	}

	public static void SetAlpha(this Graphic graphic, float alpha)
	{
		Color c = graphic.color;
		c.a = alpha;
		graphic.color = c;
	}

	// Puts the transform at its parent's origin, with no rotation and a unit scale.
	public static void ZeroToParent(this Transform t, bool position = true, bool rotation = true, bool scale = true)
	{
		if(position) t.localPosition = Vector3.zero;
		if(rotation) t.localRotation = Quaternion.identity;
		if(scale) t.localScale = Vector3.one;
	}

	// Makes the curve start slowly and end fast.
	public static void EaseIn(this AnimationCurve curve)
	{
		curve.keys = new Keyframe[] { new Keyframe(0f, 0f, 0f, 0f), new Keyframe(1f, 1f, 2f, 2f) };
	}

	/// <summary>
	/// Greedy from the largest value down. For 1994: M leaves 994, CM leaves 94, XC leaves 4, IV
	/// leaves 0, giving "MCMXCIV". Zero and negative numbers give an empty string.
	/// </summary>
	public static string ToRoman(this int number)
	{
		string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
		int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
		string result = string.Empty;
		for(int i = 0; i < values.Length; i++)
		{
			while(number >= values[i])
			{
				result += numerals[i];
				number -= values[i];
			}
		}
		return result;
	}

	public static string ToString_yyyyMMddHHmmss(this DateTime date)
	{
		return date.ToString("yyyyMMddHHmmss");
	}

	// Hours (days included), minutes and seconds; with hideZeroHours the hours are left out when there are none.
	public static string ToStringHHMMSS(this TimeSpan ts, bool hideZeroHours)
	{
		// TotalHours takes in the days, so 1 day 2 h 3 m 4 s gives "26:03:04". With hideZeroHours,
		// 3 m 4 s gives "03:04".
		int hours = (int)ts.TotalHours;
		string hh = (hideZeroHours && hours <= 0) ? string.Empty : hours.ToString("D2") + ":";
		return hh + ts.Minutes.ToString("D2") + ":" + ts.Seconds.ToString("D2");
	}
}
