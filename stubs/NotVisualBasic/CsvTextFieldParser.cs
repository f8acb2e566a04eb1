// Replacement for the NotVisualBasic.FileIO CSV parser library (not served by NuGet): reads comma-separated records from a TextReader.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NotVisualBasic.FileIO
{
    /// <summary>
    /// Reads CSV one record at a time. Fields are split on commas; a field that starts with a quote
    /// runs to the matching closing quote, may hold commas and line breaks, and writes a quote as two
    /// quotes. Records end at CR, LF or CRLF outside quotes; blank lines hold no record.
    /// </summary>
    public class CsvTextFieldParser : IDisposable
    {
        private const char kDelimiter = ',';
        private const char kQuote = '"';

        private readonly TextReader _reader;

        public CsvTextFieldParser(TextReader reader)
        {
            _reader = reader ?? throw new ArgumentNullException(nameof(reader));
        }

        /// <summary>True when no record is left: only line breaks, or nothing, remain.</summary>
        public bool EndOfData
        {
            get
            {
                SkipLineBreaks();
                return _reader.Peek() == -1;
            }
        }

        /// <summary>The fields of the next record, or null past the end of the data.</summary>
        public string[] ReadFields()
        {
            if (EndOfData)
            {
                return null;
            }

            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            bool atFieldStart = true;

            while (true)
            {
                int next = _reader.Read();
                if (next == -1)
                {
                    // An unclosed quote takes the rest of the data as its field.
                    break;
                }

                char c = (char)next;
                if (quoted)
                {
                    if (c != kQuote)
                    {
                        field.Append(c);
                    }
                    else if (_reader.Peek() == kQuote)
                    {
                        field.Append(kQuote);
                        _reader.Read();
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == kQuote && atFieldStart)
                {
                    quoted = true;
                    atFieldStart = false;
                }
                else if (c == kDelimiter)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                    atFieldStart = true;
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && _reader.Peek() == '\n')
                    {
                        _reader.Read();
                    }
                    break;
                }
                else
                {
                    // Text after a closing quote, or a quote inside an unquoted field, is kept as it is.
                    field.Append(c);
                    atFieldStart = false;
                }
            }

            fields.Add(field.ToString());
            return fields.ToArray();
        }

        public void Dispose()
        {
            _reader.Dispose();
        }

        private void SkipLineBreaks()
        {
            while (_reader.Peek() == '\r' || _reader.Peek() == '\n')
            {
                _reader.Read();
            }
        }
    }
}
