/*
 * Declares an attribute type that stores three flags and one string, each read and written through
 * its own pair of methods, and a plain class whose static method and constructor have empty
 * bodies. The pairs meet only through the shared fields, so calls can come in any order; each
 * getter returns the field default (false or null) until its setter runs.
 */
namespace BRIMERIO.Internal;

/// <summary>
/// The attribute can go on assemblies, types, members, parameters and delegates, more than once on
/// the same target, and derived classes do not inherit it.
/// </summary>
[global::System.Runtime.InteropServices.ComVisibleAttribute(true)]
[global::System.AttributeUsage(System.AttributeTargets.Assembly | System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Event | System.AttributeTargets.Interface | System.AttributeTargets.Parameter | System.AttributeTargets.Delegate, AllowMultiple=true, Inherited=false)]
internal sealed class ExceptionFactory : global::System.Attribute
{
    /// <summary>
    /// Accessor pairs: FindFactory/SortFactory use this field, MoveFactory/DeleteFactory use
    /// _ErrorFactory, AddReader/SetupReader use m_IdentifierFactory, InsertReader/PrintReader use
    /// _WriterFactory.
    /// </summary>
    bool _ObserverFactory;
    bool _ErrorFactory;
    bool _WriterFactory;
    private string m_IdentifierFactory;


    /// <summary>
    /// NoInlining keeps each accessor a real call, so it keeps its own stack frame.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool FindFactory()
    {
        return _ObserverFactory;
    }


    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SortFactory(bool d)
    {
        _ObserverFactory = d;
    }


    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool MoveFactory()
    {
        return _ErrorFactory;
    }


    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void DeleteFactory(bool d)
    {
        _ErrorFactory = d;
    }


    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public string AddReader()
    {
        // Gives null until SetupReader runs; SetupReader stores whatever it receives, null
        // included.
        return m_IdentifierFactory;
    }


    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void SetupReader(string d)
    {
        m_IdentifierFactory = d;
    }


    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool InsertReader()
    {
        return _WriterFactory;
    }


    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void PrintReader(bool d)
    {
        _WriterFactory = d;
    }


    /// <summary>
    /// Both static helpers return constants with no instance state: ManageStub is always true,
    /// PostStub always false.
    /// </summary>
    internal static bool ManageStub() => true;


    internal static bool PostStub() => false;
}

internal class RegistryFactory
{
    static bool _ResolverFactory;

    /// <summary>
    /// The body is empty, so a call changes nothing, _ResolverFactory included.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void Initialize()
    {

    }

    /// <summary>
    /// A new instance gets no state of its own.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public RegistryFactory()
    {
    }
}
