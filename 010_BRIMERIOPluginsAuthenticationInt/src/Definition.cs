/*
 * Wraps a single value of any type in an immutable object whose equality, hash code and text form
 * all come from that value alone, so two instances holding equal values match as dictionary keys
 * or in sets.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using Microsoft.AspNetCore.Mvc;

namespace BRIMERIO.Plugins.Authentication.Internal
{
    sealed class Definition<T0>
    {
        public T0 message { get; }

        public Definition(T0 message)
        {
            this.message = message;
        }

        /// <summary>
        /// Two instances are equal only when both are this exact generic type and their values
        /// match under the default comparer for the value's type; two null values count as equal.
        /// </summary>
        public override bool Equals(object value) => value is Definition<T0> that && unchecked(false
            || EqualityComparer<T0>.Default.Equals(this.message, that.message)
        );
        /// <summary>
        /// A null value adds zero, so the hash is then just the fixed product of the two constants.
        /// </summary>
        public override int GetHashCode() => unchecked(-1401644745 * -1521134295
            + EqualityComparer<T0>.Default.GetHashCode(this.message)
        );
        /// <summary>
        /// A null value prints as "{ message =  }".
        /// </summary>
        public override string ToString() => string.Format("{{ message = {0} }}", null
            ?? this.message?.ToString()
            ?? default(T0)?.ToString()
        );
    }
}
