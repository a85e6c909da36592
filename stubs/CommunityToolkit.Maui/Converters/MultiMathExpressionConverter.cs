// Stands in for CommunityToolkit.Maui.Converters.MultiMathExpressionConverter: evaluates the
// ConverterParameter as arithmetic over the bound values, named x0, x1, … in binding order
// (e.g. "x0/2 + 10"), with + - * /, parentheses and decimal numbers; the result is a double.
using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

public class MultiMathExpressionConverter : IMultiValueConverter
{
    public object? Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (parameter is not string expression)
        {
            return null;
        }

        var variables = new double[values.Length];
        for (var i = 0; i < values.Length; i++)
        {
            if (values[i] is not IConvertible value)
            {
                return null;
            }

            variables[i] = value.ToDouble(culture);
        }

        return new Evaluator(expression, variables).Evaluate();
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    /// <summary>Recursive descent over: sum = term {(+|-) term}; term = factor {(*|/) factor};
    /// factor = [-|+] factor | number | x&lt;index&gt; | ( sum ).</summary>
    sealed class Evaluator(string text, double[] variables)
    {
        int position;

        /// <summary>
        /// Expressions using % or ^, functions such as sin or constants such as pi throw
        /// FormatException in this stub, whereas the toolkit's converter evaluates them.
        /// </summary>
        public double Evaluate()
        {
            var result = Sum();
            SkipSpaces();
            if (position < text.Length)
            {
                throw Error();
            }

            return result;
        }

        double Sum()
        {
            var result = Term();
            while (true)
            {
                if (Take('+'))
                {
                    result += Term();
                }
                else if (Take('-'))
                {
                    result -= Term();
                }
                else
                {
                    return result;
                }
            }
        }

        double Term()
        {
            var result = Factor();
            while (true)
            {
                if (Take('*'))
                {
                    result *= Factor();
                }
                else if (Take('/'))
                {
                    result /= Factor();
                }
                else
                {
                    return result;
                }
            }
        }

        double Factor()
        {
            if (Take('-'))
            {
                return -Factor();
            }

            if (Take('+'))
            {
                return Factor();
            }

            if (Take('('))
            {
                var result = Sum();
                if (!Take(')'))
                {
                    throw Error();
                }

                return result;
            }

            SkipSpaces();
            var start = position;
            if (position < text.Length && char.ToLowerInvariant(text[position]) == 'x')
            {
                position++;
                while (position < text.Length && char.IsDigit(text[position]))
                {
                    position++;
                }

                if (!int.TryParse(text.AsSpan(start + 1, position - start - 1), out var index) || index >= variables.Length)
                {
                    throw Error();
                }

                return variables[index];
            }

            while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
            {
                position++;
            }

            if (!double.TryParse(text.AsSpan(start, position - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var number))
            {
                throw Error();
            }

            return number;
        }

        bool Peek(char symbol)
        {
            SkipSpaces();
            return position < text.Length && text[position] == symbol;
        }

        bool Take(char symbol)
        {
            if (!Peek(symbol))
            {
                return false;
            }

            position++;
            return true;
        }

        void SkipSpaces()
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
        }

        FormatException Error() => new($"Cannot evaluate \"{text}\" at position {position}.");
    }
}
