/*
 * Declares an internal class whose static Initialize method and parameterless constructor both
 * have empty bodies. Both are marked NoInlining, so the JIT keeps each one as a separate call
 * rather than folding it into its caller. The class also has a private static bool field that
 * keeps its default of false, since nothing shown assigns it.
 */
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Security;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Resources;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using MvvmGen;
using MvvmGen.Events;
using ErrorOr;
using AwnCore.Net;
using BRIMERIO.Core.Events;
using BRIMERIO.Plugins;

namespace BRIMERIO.Internal;

internal class Candidate
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void Initialize()
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public Candidate()
    {
    }
    private static bool expression;
}
