using System.Collections;
using Xunit;

namespace BRIMERIO.Tests.Application;

/// <summary>
/// Gives every settable scalar property of a contract a distinct non-default value, and compares
/// the properties two objects share by name.
/// </summary>
internal static class Fill
{
    public static T All<T>() where T : new()
    {
        var value = new T();
        var i = 1;
        foreach (var p in typeof(T).GetProperties().Where(p => p.CanWrite))
        {
            var type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            object? v = type switch
            {
                _ when type == typeof(string) => $"{p.Name}-{i}",
                _ when type == typeof(int) => i,
                _ when type == typeof(double) => i + 0.5,
                _ when type == typeof(bool) => true,
                _ when type == typeof(DateTime) => new DateTime(2024, 1, 1).AddHours(i),
                _ when type.IsEnum => Enum.GetValues(type).Cast<object>().Last(),
                _ => null
            };
            if (v is not null)
                p.SetValue(value, v);
            i++;
        }
        return value;
    }

    public static void AssertSame(object source, object target, params string[] skip)
    {
        foreach (var p in source.GetType().GetProperties())
        {
            if (skip.Contains(p.Name) || (p.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(p.PropertyType)))
                continue;
            var t = target.GetType().GetProperty(p.Name);
            Assert.True(t is not null, $"{p.Name} is missing on {target.GetType().Name}");
            Assert.True(Equals(p.GetValue(source), t!.GetValue(target)), $"{p.Name}: {p.GetValue(source)} became {t.GetValue(target)}");
        }
    }
}
