// Stand-in for the FluentCsv package (not served by the NuGet registry here): only the fluent
// chain ConfigParser calls. It parses CSV for real: one record per non-empty line, fields split
// at commas, double-quoted fields may hold commas and doubled quotes. Columns are picked by
// position. A line whose columns are missing or do not convert is left out of ResultSet. In a
// typed column (As<T>()), InThisWay takes the raw string.
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace FluentCsv;

public static class FluentReader
{
    public static ReadStart Read { get; } = new();
}

public class ReadStart
{
    public CsvSource Csv { get; } = new();
}

public class CsvSource
{
    public CsvText FromString(string text) => new(text);
}

public class CsvText
{
    private readonly string _text;

    public CsvText(string text)
    {
        _text = text;
    }

    public CsvText ThatReturns => this;

    public CsvColumns<TResult> ArrayOf<TResult>() where TResult : new() => new(_text);
}

public class ParseCsvResult<TResult>
{
    public TResult[] ResultSet { get; init; } = [];
}

public class CsvColumns<TResult> where TResult : new()
{
    private readonly string _text;
    private readonly List<(int Index, Func<string, object?> Convert, PropertyInfo Property)> _columns = [];

    internal CsvColumns(string text)
    {
        _text = text;
    }

    public CsvColumns<TResult> Put => this;

    public CsvColumn Column(int index) => new(this, index);

    internal CsvColumns<TResult> Add<TMember>(int index, Func<string, TMember> convert, Expression<Func<TResult, TMember>> into)
    {
        var body = into.Body is UnaryExpression unary ? unary.Operand : into.Body;
        if (body is not MemberExpression { Member: PropertyInfo property })
            throw new ArgumentException("Into needs a property of the result type", nameof(into));
        _columns.Add((index, s => convert(s), property));
        return this;
    }

    public ParseCsvResult<TResult> GetAll()
    {
        var results = new List<TResult>();
        var lines = _text.Split('\n');
        for (var i = 0; i < lines.Length; i++)
        {
            var line = lines[i].TrimEnd('\r');
            if (line.Trim('\0', ' ', '\t').Length == 0)
                continue;
            var fields = SplitFields(line);
            try
            {
                var result = new TResult();
                foreach (var (index, convert, property) in _columns)
                {
                    if (index >= fields.Count)
                        throw new FormatException($"column {index} is missing");
                    property.SetValue(result, convert(fields[index]));
                }
                results.Add(result);
            }
            catch (Exception ex) when (ex is FormatException or OverflowException or InvalidCastException or ArgumentException)
            {
            }
        }

        return new ParseCsvResult<TResult> { ResultSet = results.ToArray() };
    }

    private static List<string> SplitFields(string line)
    {
        var fields = new List<string>();
        var field = new StringBuilder();
        var quoted = false;
        for (var i = 0; i < line.Length; i++)
        {
            var c = line[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else if (c == '"')
                    quoted = false;
                else
                    field.Append(c);
            }
            else if (c == '"')
                quoted = true;
            else if (c == ',')
            {
                fields.Add(field.ToString());
                field.Clear();
            }
            else
                field.Append(c);
        }
        fields.Add(field.ToString());
        return fields;
    }

    /// <summary>
    /// A column of text: InThisWay changes the string, Into stores it.
    /// </summary>
    public class CsvColumn
    {
        private readonly CsvColumns<TResult> _owner;
        private readonly int _index;
        private Func<string, string> _convert = s => s;

        internal CsvColumn(CsvColumns<TResult> owner, int index)
        {
            _owner = owner;
            _index = index;
        }

        public CsvColumn InThisWay(Func<string, string> convert)
        {
            _convert = convert;
            return this;
        }

        public CsvTypedColumn<TMember> As<TMember>() => new(_owner, _index);

        public CsvColumns<TResult> Into(Expression<Func<TResult, string>> into) =>
            _owner.Add(_index, _convert, into);
    }

    /// <summary>
    /// A typed column: without InThisWay the text is converted with the invariant culture.
    /// </summary>
    public class CsvTypedColumn<TMember>
    {
        private readonly CsvColumns<TResult> _owner;
        private readonly int _index;
        private Func<string, TMember> _convert =
            s => (TMember)Convert.ChangeType(s.Trim(), typeof(TMember), CultureInfo.InvariantCulture);

        internal CsvTypedColumn(CsvColumns<TResult> owner, int index)
        {
            _owner = owner;
            _index = index;
        }

        public CsvTypedColumn<TMember> InThisWay(Func<string, TMember> convert)
        {
            _convert = convert;
            return this;
        }

        public CsvColumns<TResult> Into(Expression<Func<TResult, TMember>> into) =>
            _owner.Add(_index, _convert, into);
    }
}
