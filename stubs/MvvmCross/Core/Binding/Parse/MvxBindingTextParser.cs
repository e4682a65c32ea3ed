// Stands in for MvvmCross's binding text parsers (MvvmCross.Binding.Parse): the MvxBind / fluent To(text) language.
using System;
using System.Collections.Generic;
using System.Globalization;
using MvvmCross.Exceptions;

namespace MvvmCross.Binding.Parse
{
    /// <summary>
    /// bindings  := binding (';' binding)*            e.g. "Text Name; Click SaveCommand"
    /// binding   := Target [source] (',' option)*
    /// source    := path | literal | Name '(' [source (',' source)*] ')'
    /// path      := '.' | Identifier ('.' Identifier)*  ('.' is the data context itself)
    /// literal   := 'text' | "text" (\ escapes) | number | true | false | null
    /// option    := Mode=OneWay|TwoWay|OneWayToSource|Default | Converter=Name
    ///              | ConverterParameter=value | FallbackValue=value  (value: literal or bare word)
    /// Format('{0} of {1}', A, B) formats; any other Name(source[, parameter]) is a value converter.
    /// </summary>
    public static class MvxBindingTextParser
    {
        public static IReadOnlyList<MvxBindingDescription> Parse(string text)
        {
            var reader = new Reader(text ?? string.Empty);
            var descriptions = new List<MvxBindingDescription>();
            while (true)
            {
                while (reader.SkipSpace().TryTake(';'))
                {
                }

                if (reader.AtEnd)
                {
                    return descriptions;
                }

                var targetName = reader.Identifier();
                var description = ReadSource(reader);
                description.TargetName = targetName;
                descriptions.Add(description);
                if (!reader.SkipSpace().AtEnd && !reader.TryTake(';'))
                {
                    throw reader.Error("';' expected");
                }
            }
        }

        /// <summary>The source part alone (with its options), as fluent To(text) takes it.</summary>
        public static MvxBindingDescription ParseSource(string text)
        {
            var reader = new Reader(text ?? string.Empty);
            var description = ReadSource(reader);
            if (!reader.SkipSpace().AtEnd)
            {
                throw reader.Error("unexpected text");
            }

            return description;
        }

        private static MvxBindingDescription ReadSource(Reader reader)
        {
            var description = new MvxBindingDescription();
            reader.SkipSpace();
            var source = reader.AtEnd || reader.Peek == ';' || reader.Peek == ','
                ? new MvxPathSourceDescription(string.Empty)
                : ReadExpression(reader);
            string converter = null;
            MvxSourceDescription converterParameter = null;
            while (reader.SkipSpace().TryTake(','))
            {
                var option = reader.SkipSpace().Identifier();
                reader.SkipSpace().Expect('=');
                reader.SkipSpace();
                switch (option)
                {
                    case "Mode":
                        var mode = reader.Identifier();
                        // Mode=OneTime throws here, because this stub's MvxBindingMode has no
                        // OneTime member; MvvmCross's MvxBindingMode has OneTime, and its binding
                        // parsers accept Mode=OneTime.
                        description.Mode = Enum.TryParse<MvxBindingMode>(mode, true, out var parsed) && !int.TryParse(mode, out _)
                            ? parsed
                            : throw reader.Error($"unknown mode '{mode}'");
                        break;
                    case "Converter":
                        converter = reader.Identifier();
                        break;
                    case "ConverterParameter":
                        converterParameter = ReadOptionValue(reader);
                        break;
                    case "FallbackValue":
                        description.FallbackValue = ReadOptionValue(reader).Value;
                        break;
                    default:
                        // CommandParameter=value also ends up here and throws; MvvmCross's Swiss
                        // and Tibet binding parsers accept CommandParameter as an option.
                        throw reader.Error($"unknown option '{option}'");
                }
            }

            description.Source = converter == null
                ? source
                : new MvxFunctionSourceDescription(converter,
                    converterParameter == null ? new[] { source } : new[] { source, converterParameter });
            return description;
        }

        private static MvxSourceDescription ReadExpression(Reader reader)
        {
            var first = reader.SkipSpace().Peek;
            if (first == '\'' || first == '"' || first == '-' || char.IsDigit(first))
            {
                return ReadLiteral(reader);
            }

            if (first == '.')
            {
                reader.Take();
                return new MvxPathSourceDescription(string.Empty);
            }

            // Paths here are dotted names only. An indexer such as Items[0] ends the path at '[',
            // and Parse then throws "';' expected"; a leading '!' fails with "name expected".
            // MvvmCross's source paths accept indexers, and its Tibet parser also accepts
            // operators such as '!' and '+'.
            var name = reader.Path();
            if (!reader.SkipSpace().TryTake('('))
            {
                return name switch
                {
                    "true" => new MvxLiteralSourceDescription(true),
                    "false" => new MvxLiteralSourceDescription(false),
                    "null" => new MvxLiteralSourceDescription(null),
                    _ => new MvxPathSourceDescription(name)
                };
            }

            if (name.Contains('.'))
            {
                throw reader.Error($"'{name}' is not a function name");
            }

            var arguments = new List<MvxSourceDescription>();
            if (!reader.SkipSpace().TryTake(')'))
            {
                do
                {
                    arguments.Add(ReadExpression(reader));
                }
                while (reader.SkipSpace().TryTake(','));

                reader.Expect(')');
            }

            return new MvxFunctionSourceDescription(name, arguments);
        }

        private static MvxLiteralSourceDescription ReadLiteral(Reader reader)
        {
            var first = reader.Peek;
            return new MvxLiteralSourceDescription(first == '\'' || first == '"' ? reader.QuotedString() : reader.Number());
        }

        /// <summary>A literal, true/false/null, or a bare word taken as text.</summary>
        private static MvxLiteralSourceDescription ReadOptionValue(Reader reader)
        {
            var first = reader.Peek;
            if (first == '\'' || first == '"' || first == '-' || char.IsDigit(first))
            {
                return ReadLiteral(reader);
            }

            var word = reader.Identifier();
            return new MvxLiteralSourceDescription(word switch
            {
                "true" => true,
                "false" => false,
                "null" => null,
                _ => word
            });
        }

        private sealed class Reader
        {
            private readonly string _text;
            private int _position;

            public Reader(string text)
            {
                _text = text;
            }

            public bool AtEnd => _position >= _text.Length;

            public char Peek => AtEnd ? '\0' : _text[_position];

            public char Take()
            {
                return _text[_position++];
            }

            public Reader SkipSpace()
            {
                while (!AtEnd && char.IsWhiteSpace(Peek))
                {
                    _position++;
                }

                return this;
            }

            public bool TryTake(char expected)
            {
                if (Peek != expected || AtEnd)
                {
                    return false;
                }

                _position++;
                return true;
            }

            public void Expect(char expected)
            {
                if (!TryTake(expected))
                {
                    throw Error($"'{expected}' expected");
                }
            }

            public string Identifier()
            {
                var start = _position;
                if (!AtEnd && (char.IsLetter(Peek) || Peek == '_'))
                {
                    while (!AtEnd && (char.IsLetterOrDigit(Peek) || Peek == '_'))
                    {
                        _position++;
                    }
                }

                return _position > start ? _text[start.._position] : throw Error("name expected");
            }

            public string Path()
            {
                var path = Identifier();
                while (TryTake('.'))
                {
                    path += "." + Identifier();
                }

                return path;
            }

            public string QuotedString()
            {
                var quote = Take();
                var value = new System.Text.StringBuilder();
                while (!AtEnd && Peek != quote)
                {
                    var next = Take();
                    if (next == '\\' && !AtEnd)
                    {
                        next = Take();
                    }

                    value.Append(next);
                }

                Expect(quote);
                return value.ToString();
            }

            public object Number()
            {
                var start = _position;
                TryTake('-');
                while (!AtEnd && (char.IsDigit(Peek) || Peek == '.'))
                {
                    _position++;
                }

                var number = _text[start.._position];
                if (int.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var whole))
                {
                    return whole;
                }

                return double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out var real)
                    ? real
                    : throw Error($"'{number}' is not a number");
            }

            public MvxException Error(string message)
            {
                return new MvxException($"Binding text \"{_text}\": {message} at position {_position}");
            }
        }
    }
}
