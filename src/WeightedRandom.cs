using UnityEngine;
public static class WeightedRandom  {

	/// <summary>
	/// Picks an index from an array of weights.
	/// </summary>
	/// <returns>
	/// The index of the <paramref name="weights"/> array.
	/// </returns>
	/// <param name='weights'>
	/// An array of weights. (Float array minimum length of 1)
	/// </param>
	public static int GetRandomWeightedIndex(params float[] weights) {
		// Get the total sum of all the weights.
		float weightSum = 0f;
		// An empty array skips both loops and returns 0.
		for (int i = 0; i < weights.Length; ++i) {
			weightSum += weights[i];
		}
				
		// Step through all the possibilities, one by one, checking to see if each one is selected.
		int index = 0;
		int lastIndex = weights.Length - 1;
		while (index < lastIndex) {
			// Do a probability check with a likelihood of weights[index] / weightSum.
			if (Random.Range(0f, weightSum) < weights[index]) {
				return index;
			}

			// Remove the tested item from the sum of total untested weights and try again.
			weightSum -= weights[index++];
		}
				
		// No other item was selected, so return very last index.
		return index;
	}
	

	/// <summary>
	/// Picks an index from an array of weights.
	/// </summary>
	/// <returns>
	/// The index of the <paramref name="weights"/> array.
 	/// Return -1 if invalid input, -2 if error occurs.
	/// </returns>
	/// <param name='weights'>
	/// An array of weights. (Float array minimum length of 1)
	/// </param>
	public static int sGetRandomWeightedIndex(params float[] weights) {

		if (weights == null || weights.Length == 0) 
			return -1;

		// calc totalWeight 
		float totalWeight = 0f;
		for (int i = 0; i < weights.Length; ++i) {
			if (weights[i] >= 0f) totalWeight += weights[i];
		}
				
		// generate a random number in [0, 1] 
		float random = Random.value;


		float p = 0;
		// match the range that random number belongs to
		for (int i = 0; i < weights.Length; ++i) {

			if (weights[i] <= 0f) continue;
						
			p += weights[i] / totalWeight;
			// p is the running share. With {1, 3} and a draw of 0.5, p is 0.25 and then 1.0, so
			// index 1 is returned. If no weight is positive, nothing matches and -2 is returned.
			if (p >= random) {
				return i;
			}
		}
				
		// No other item was selected, so return exception.
		return -2;
	}

	
	/// <summary>
	/// Picks indexes from an array of weights.
	/// </summary>
	/// <returns>
	/// The Index of the <paramref name="weights"/> array.
 	/// Return null if error occurs.
	/// </returns>
	/// <param name='weights'>
	/// An array of weights. (Float array minimum length of 1)
	/// </param>
    /// <param name='amount'>
    /// How many indexes you want.
	/// </param>
	public static int[] GetRandomWeightedIndex(float[] weights, int amount) {
		
		if (weights == null || weights.Length == 0) 
			return null;

		// The results(index array)
		int[] indexes = new int[amount];

		// calc totalWeight
		float totalWeight = 0f;
		for (int i = 0; i < weights.Length; ++i) {
			if (weights[i] >= 0f) totalWeight += weights[i];
		}
		
		// do random several times
		for (int i = 0; i < amount; i++) {

			// generate a random number in [0, 1] 
			float random = Random.value;
			
			
			float p = 0;
			// match the range that random number belongs to
			for (int j = 0; j < weights.Length; ++j) {
				
				if (weights[j] <= 0f) continue;
				
				p += weights[j] / totalWeight;
				if (p >= random) {
					// A draw that matches nothing leaves this slot at 0.
					indexes[i] = j;
					break;
				}
			}
		}
					
		return indexes;			
	}
}
