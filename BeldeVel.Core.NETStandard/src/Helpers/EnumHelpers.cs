/*
 * Reads attributes placed on enum members through reflection, for one value, for every value, or
 * in reverse to find the value whose attribute passes a test; all of these go through
 * GetAttributeFromEnum.
 */
namespace BeldeVel.Core.NETStandard.Helpers;

public static class EnumHelpers
{
    public static TAttribute GetAttributeFromEnum<TAttribute>(this Enum value) where TAttribute : Attribute
    {
        var enumType = value.GetType();

        // The value's name finds its field, and DeclaringType keeps only members declared on the
        // enum itself.
        var name = enumType.GetMember(value.ToString()).FirstOrDefault(m => m.DeclaringType == enumType);

        // Only attributes applied directly are read; a member without one gives null.
        return (TAttribute)(name!.GetCustomAttributes(typeof(TAttribute), false).FirstOrDefault()!);
    }

    public static IEnumerable<TAttribute> GetAllAttributes<TAttribute, TEnum>()
        where TAttribute : Attribute
        where TEnum : struct, Enum
    {
        var result = new List<TAttribute>();

        var values = Enum.GetValues<TEnum>();
        
        foreach (var value in values) {
            // Entries follow Enum.GetValues order, which is sorted by underlying value, and are
            // null for members lacking the attribute.
            result.Add(GetAttributeFromEnum<TAttribute>(value));
        }

        return result;
    }
    public static IDictionary<TEnum, TAttribute> GetAllValuesAndAttributes<TAttribute, TEnum>()
        where TAttribute : Attribute
        where TEnum : struct, Enum
    {
        var result = new Dictionary<TEnum, TAttribute>();

        var values = Enum.GetValues<TEnum>();
        
        foreach (var value in values) {
            result[value] = GetAttributeFromEnum<TAttribute>(value);
        }

        return result;
    }

    public static TEnum? GetEnumValueFromAttributeValue<TAttribute, TEnum>(Func<TAttribute, bool> attributeTester) where TAttribute : Attribute where TEnum : Enum => GetEnumValueFromAttributeValue<TAttribute, TEnum>(attributeTester, false);
    
    public static TEnum? GetEnumValueFromAttributeValue<TAttribute, TEnum>(Func<TAttribute, bool> attributeTester, bool throwIfNotFound) where TAttribute : Attribute where TEnum : Enum
    {
        foreach (var item in Enum.GetValues(typeof(TEnum)).Cast<TEnum>()) {
            var att = GetAttributeFromEnum<TAttribute>(item);
            // The tester receives null for members without the attribute, and the first match in
            // value order wins.
            if (attributeTester(att))
            {
                return item;
            }
        }
        if (throwIfNotFound)
        {
            throw new KeyNotFoundException("Could not find an enum value that matched the provided condition");
        }
        else
        {
            // TEnum is not constrained to struct, so default(TEnum) is the zero value, not null; a
            // miss looks the same as a member whose value is 0.
            return default(TEnum);
        }
        
    }
    
    public static IEnumerable<T> GetOrderedValues<T>()
    {
        // Values are ordered by their name text, not by their numeric value.
        return Enum.GetValues(typeof(T)).Cast<T>().OrderBy(x => x.ToString());
    }
    
}
