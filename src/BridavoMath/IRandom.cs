/*
 * Random source contract: unsigned values, floats, and integer or float ranges.
 */
using UnityEngine;

namespace MelmeRa.BridavoMath {
	public interface IRandom {
		uint Next();
		int Range(int min, int max);
		float NextF();
		float Range(float min, float max);
	}
}
