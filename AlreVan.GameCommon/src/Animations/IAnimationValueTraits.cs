/*
 * Arithmetic an animation needs on its value type: add, subtract, scale, distance, interpolate,
 * equality, and writing into a property.
 */
using System;

namespace AlreVan.GameCommon.Animations {
	public interface IAnimationValueTraits<T> {
		T Add(T A, T B);
		T Add(T A, Single Units);
		T Subtract(T A, T B);
		T Scale(T A, Single Factor);
		Single DistanceBetween(T A, T B);
		T Interpolate(T A, T B, Single Percent);
		void Set(T Value, IAnimatableProperty<T> Property);
        Boolean AreEqual(T A, T B);
	}
}
