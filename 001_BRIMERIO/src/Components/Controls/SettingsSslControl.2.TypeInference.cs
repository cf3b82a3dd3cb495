// Written by hand: the type-inference helpers the Razor compiler generates next to a component's
// markup. SettingsSslControl.2.razor.cs is compiled Razor output whose markup is not in the repo,
// and it calls these two for its generic Radzen components.
#pragma warning disable ASP0006 // the sequence numbers come from the caller, as in generated code
namespace __Blazor.BRIMERIO.Components.Controls.SettingsSslControl
{
    using System.Linq.Expressions;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;

    internal static class TypeInference
    {
        public static void CreateRadzenCheckBox_0<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, TValue __arg1, int __seq2, EventCallback<TValue> __arg2, int __seq3, Expression<Func<TValue>> __arg3)
        {
            __builder.OpenComponent<global::Radzen.Blazor.RadzenCheckBox<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Name", __arg0);
            __builder.AddComponentParameter(__seq1, "Value", __arg1);
            __builder.AddComponentParameter(__seq2, "ValueChanged", __arg2);
            __builder.AddComponentParameter(__seq3, "ValueExpression", __arg3);
            __builder.CloseComponent();
        }

        public static void CreateRadzenDropDown_1<TValue>(RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, bool __arg1, int __seq2, string __arg2, int __seq3, System.Collections.IEnumerable __arg3, int __seq4, string __arg4, int __seq5, string __arg5, int __seq6, TValue __arg6, int __seq7, EventCallback<TValue> __arg7, int __seq8, Expression<Func<TValue>> __arg8)
        {
            __builder.OpenComponent<global::Radzen.Blazor.RadzenDropDown<TValue>>(seq);
            __builder.AddComponentParameter(__seq0, "Name", __arg0);
            __builder.AddComponentParameter(__seq1, "Disabled", __arg1);
            __builder.AddAttribute(__seq2, "class", __arg2);
            __builder.AddComponentParameter(__seq3, "Data", __arg3);
            __builder.AddComponentParameter(__seq4, "TextProperty", __arg4);
            __builder.AddComponentParameter(__seq5, "ValueProperty", __arg5);
            __builder.AddComponentParameter(__seq6, "Value", __arg6);
            __builder.AddComponentParameter(__seq7, "ValueChanged", __arg7);
            __builder.AddComponentParameter(__seq8, "ValueExpression", __arg8);
            __builder.CloseComponent();
        }
    }
}
