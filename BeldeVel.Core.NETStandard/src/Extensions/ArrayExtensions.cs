/*
 * Two array helpers: one puts a single value into every slot of an array, and the other compares
 * two jagged arrays row by row, using the elements' default equality.
 */
namespace BeldeVel.Core.NETStandard.Extensions;

public static class ArrayExtensions
{
    public static void Populate<T>(this T[] arr, T value)
    {
        for (int i = 0; i < arr.Length; i++)
        {
            arr[i] = value;
        }
    }

    public static bool JaggedArrayEqual<T>(this T[][] arr1, T[][] arr2)
    {
        if (arr1.Length != arr2.Length)
        {
            return false;
        }

        for (int i = 0; i < arr1.Length; i++)
        {
            if (!arr1[i].SequenceEqual(arr2[i]))
            {
                return false;
            }
        }

        return true;
    }
}
