/*
 * Picks random items from a list with UnityEngine.Random: one item, several distinct items, or all
 * items in random order, optionally limited to the first length items. A caller can pass dump as a
 * reusable scratch buffer; otherwise a copy of the source is made, and src itself is only read.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace UnityFrame.Utils
{
    public static class RandomUtil
    {
        public static T PickOne<T>(IList<T> src, int length = -1)
        {
            if (null == src ||  0 == src.Count) {
                return default (T);
            }

            if (1 == src.Count) {
                return src[0];
            }

            // A length of 0 or less means the whole list; for example, Count 10 with length 3
            // picks index 0, 1 or 2.
            if (length <= 0) {
                length = src.Count;
            } else {
                length = Mathf.Min(length, src.Count);
            }

            int newIndex = UnityEngine.Random.Range(0, length);
            return src[newIndex];
        }

        public static T[] PickMulti<T>(IList<T> src, int num, int length = -1, IList<T> dump = null)
        {
			if (null==src || 0==src.Count || num<=0) {
				return null;
			}
			
			if (length <= 0) {
                length = src.Count;
            } else {
                length = Mathf.Min(length, src.Count);
            }
			
			// num is capped at length. When they are equal, the first length items are returned in
			// source order.
			if (num > length)
				num = length;
        
			T[] result = new T[num];
			if(num >= length)
			{
				for(int i = 0; i < num; ++i)
				{
					result[i] = src[i];
				}
				return result;
			}
			
			// A supplied dump is overwritten in its first length slots, so it must hold at least
			// that many.
			if (null==dump) {
				dump = CastToArray<T>(src);
			}
			else {
				for(int i = 0; i < length; ++i)
				{
					dump[i] = src[i];
				}
			}
			
			int index = 0;
			// For few picks, an index is drawn, then the last live item moves into that slot and
			// the range shrinks, so no item repeats. For example, with length 10 and index 7,
			// dump[7] is taken, dump[9] is copied there, and length becomes 9.
			if(num <= length / 2)
			{
				for(int i = 0; i < num; ++i)
				{
					if(length < 0)
						break;
						
					if(length == 1)
					{
						index = 0;
					}
					else
					{
						index = UnityEngine.Random.Range(0, length);
					}
					result[i] = dump[index];
					
					if(index != length - 1)
						dump[index] = dump[length - 1];
					
					--length;
				}
			}
			else
			{
				T t;
				// For many picks, randomly chosen items are swapped to the tail one at a time
				// until num remain at the front. For example, length 4 and num 3 do one swap and
				// keep dump[0..2].
				for(int i = length; i > num; --i)
				{
					index = UnityEngine.Random.Range(0, i);
					if(index != i - 1)
					{
						t = dump[index];
						dump[index] = dump[i - 1];
						dump[i - 1] = t;
					}
				}
				for(int i = 0; i < num; ++i)
				{
					result[i] = dump[i];
				}
			}
			dump = null;
			
			return result;
        }

		/// <summary>
		/// Returns a new array with all items in random order, using the same draw-and-remove step.
		/// Returns null for a null or empty list.
		/// </summary>
		public static T[] RandomSort<T>(IList<T> src, IList<T> dump = null)
		{
			if (null==src || 0==src.Count) {
				return null;
			}
			
			int length = src.Count;
			if (null==dump) {
				dump = CastToArray<T>(src);
			}
			else {
				for(int i = 0; i < length; ++i)
				{
					dump[i] = src[i];
				}
			}
			
			int num = length;
			int randomIndex = 0;
			T[] result = new T[num];
			for(int i = 0; i < num; ++i) {
				
				if (length<0) {
					break;
				}
				
				if (length==1) {
					randomIndex = 0;
				}
				else {
					randomIndex = UnityEngine.Random.Range(0, length);
				}
				
				result[i] = dump[randomIndex];
				
				if(randomIndex != length - 1)
					dump[randomIndex] = dump[length - 1];
				
				--length;
				
			}
			
			return result;
		}

        private static T[] CastToArray<T>(IList<T> src)
        {
            if (null == src)
            {
                return null;
            }
            T[] dst = new T[src.Count];
            for (int i = 0; i < src.Count; ++i)
            {
                dst[i] = src[i];
            }
            return dst;
        }
    }
}
