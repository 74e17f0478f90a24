/*
 * Gives screens property-level validation. Validate runs a check, keeps the names of failing
 * properties in a set that IsValid tests for emptiness, and throws when a check fails. The static
 * constructor turns on exception validation for every convention-made binding, so a throw from a
 * setter shows as a binding error. The ConvertAndValidate helpers parse text into numbers through
 * Validate, and the Reset methods clear recorded failures.
 */
using Caliburn.Micro;
using System;
using Agility.Utility;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using System.Text.RegularExpressions;
using ValidationResult = System.Windows.Controls.ValidationResult;
using ValidationRule = System.Windows.Controls.ValidationRule;
using System.Collections;

namespace Agility.ViewModels
{
    internal class ViewModelValidationException: ArgumentException
    {
        public ViewModelValidationException():base("")
        { }
    }
    public abstract class ValidatingScreen : Screen
    {
        private readonly HashSet<string> InvalidProperties = new HashSet<string>();

        public bool IsValid => InvalidProperties.Count == 0;

        static ValidatingScreen()
        {
            ConventionManager.ApplyValidation = (binding, viewModelType, property) =>
            {
                binding.ValidatesOnExceptions = true;
            };
        }

        private static string GetPropertySymbol<T>(Expression<Func<T>> expression)
        {
            // Builds a dotted key from the lambda's member chain, walked innermost first and then
            // reversed. For example, () => Squad.Name yields Name then Squad, so the key is
            // "Squad.Name".
            return String.Join(
                ".",
                GetMembersOnPath(expression.Body as MemberExpression)
                    .Select(m => m.Member.Name)
                    .Reverse());
        }

        private static IEnumerable<MemberExpression> GetMembersOnPath(MemberExpression expression)
        {
            while (expression != null)
            {
                yield return expression;

                expression = expression.Expression as MemberExpression;
            }
        }

        protected float ConvertAndValidateFloat<TProperty>(Expression<Func<TProperty>> property, string value)
        {
            // Accepts digits with an optional comma or dot fraction. "12,5" and "3" pass, while
            // "-1", ".5" and "1e3" fail and throw before any parsing.
            Validate(property, () => { return Regex.IsMatch(value, @"^\d+([,.]\d+)?$"); });
            
            var converted = NullableParser.ParseFloat(value);
            Validate(property, () => converted.HasValue);
            
            // When conversion fails, the Validate call above has already thrown, so Value is only
            // read on a parsed number.
            return converted.Value;
        }

        protected long ConvertAndValidateLong<TProperty>(Expression<Func<TProperty>> property, string value)
        {
            var converted = NullableParser.ParseLong(value);
            Validate(property, () => converted.HasValue);
            
            return converted.Value;
        }

        protected int ConvertAndValidateInt<TProperty>(Expression<Func<TProperty>> property, string value)
        {
            var converted = NullableParser.ParseInt(value);
            Validate(property, () => converted.HasValue);

            return converted.Value;
        }

        protected void Validate<TProperty>(Expression<Func<TProperty>> property, Func<bool> validator, bool shouldThrow = true)
        {
            var key = GetPropertySymbol(property);
            var result = validator();

            // Remove and Add report whether the set changed, so IsValid is announced only when
            // this property flips. A property that stays valid, or stays invalid, raises nothing.
            if (result && InvalidProperties.Remove(key) || !result && InvalidProperties.Add(key))
            {
                NotifyOfPropertyChange(() => IsValid);
            }

            // The failure is recorded before the throw, so IsValid is already false when the
            // binding shows the error. Callers passing false for shouldThrow just record it.
            if (!result & shouldThrow)
            {
                throw new ViewModelValidationException();
            }
        }

        protected void ResetValidation()
        {
            InvalidProperties.Clear();
            NotifyOfPropertyChange(() => IsValid);
        }

        protected void ResetValidationAndNotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            var key = GetPropertySymbol(property);

            // Raises a change only for a property that was marked invalid, so its binding re-reads
            // and drops the error, and IsValid is read again.
            if(InvalidProperties.Remove(key))
            {
                NotifyOfPropertyChange(property);
                NotifyOfPropertyChange(() => IsValid);
            }
        }
    }
}
