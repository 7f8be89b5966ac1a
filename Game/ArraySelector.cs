/*
 * Picks a random element by splitting [0,1] into Length buckets; a Random.value of 1 clamps to the
 * last index.
 */
using UnityEngine;

public static class ArraySelector
{
	public static T GetRandomElement<T>(this T[] thisArray) {
		float randomValue = Random.value;
		float bucketSize = 1f/thisArray.Length;
		int index = Mathf.FloorToInt(randomValue/bucketSize);
		return thisArray[Mathf.Min(index, thisArray.Length-1)];
	}
}
