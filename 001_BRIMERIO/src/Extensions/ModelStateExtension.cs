/*
 * Turns model-binding errors into a key-to-message map, keeping only the first message of each
 * invalid entry. Returns null when there are no errors, so the result fits an optional validation
 * argument.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace BRIMERIO.Extensions;

public static class ModelStateExtension
{
    public static IDictionary<string, string>? ToDict(this ModelStateDictionary modelState)
    {
        if (modelState.ErrorCount > 0)
        {
            var dict = new Dictionary<string, string>();
            foreach (var key in modelState.Keys)
            {
                var value = modelState[key];
                if (value is not null && value.ValidationState == ModelValidationState.Invalid)
                {
                    dict.Add(key, value.Errors[0].ErrorMessage);
                }
            }

            return dict;
        }

        return null;
    }
}
