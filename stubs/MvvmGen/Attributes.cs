// Stand-in for the MvvmGen package (not served by the NuGet registry here): only the attributes
// the code carries. There is no source generator; what it would generate is written by hand in
// the callers' *.g.cs partials.
namespace MvvmGen;

/// <summary>
/// Marks a view model; ModelType/ModelPropertyName name the wrapped model.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class ViewModelAttribute : Attribute
{
    public ViewModelAttribute()
    {
    }

    public ViewModelAttribute(Type modelType)
    {
        ModelType = modelType;
    }

    public Type? ModelType { get; }
    public string? ModelPropertyName { get; set; }
}

/// <summary>
/// Marks a field whose property the generator would write.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class PropertyAttribute : Attribute
{
}
