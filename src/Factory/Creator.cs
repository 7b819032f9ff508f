using UnityEngine;

namespace MelmeRa.Factory
{
	public class Creator<Product, Base> : CreatorBase<Base> where Product : new() where Base : class
	{
		public Base Create()
		{
			// Returns null when Product cannot be converted to Base.
			return new Product() as Base;
		}
	}

}	// end of name space "MelmeRa.Factory"
