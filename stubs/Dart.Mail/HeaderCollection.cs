// Stand-in for Dart.Mail's header collection: the first field of each name by key (any case), and
// later fields of the same name in Duplicates.
using System;
using System.Collections;
using System.Collections.Generic;
using MimeKit;

namespace Dart.Mail
{
    public class HeaderField
    {
        public HeaderField(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }

    public class HeaderCollection : IEnumerable<KeyValuePair<string, HeaderField>>
    {
        private readonly Dictionary<string, HeaderField> _fields = new Dictionary<string, HeaderField>(StringComparer.OrdinalIgnoreCase);
        private readonly List<KeyValuePair<string, HeaderField>> _ordered = new List<KeyValuePair<string, HeaderField>>();
        private readonly List<HeaderField> _duplicates = new List<HeaderField>();

        internal HeaderCollection(HeaderList headers)
        {
            foreach (var header in headers)
            {
                var field = new HeaderField(header.Field, header.Value);
                if (_fields.ContainsKey(header.Field))
                {
                    _duplicates.Add(field);
                    continue;
                }
                _fields.Add(header.Field, field);
                _ordered.Add(new KeyValuePair<string, HeaderField>(header.Field, field));
            }
        }

        public bool ContainsKey(string name)
        {
            return _fields.ContainsKey(name);
        }

        public HeaderField this[string name]
        {
            get { return _fields[name]; }
        }

        public List<HeaderField> Duplicates
        {
            get { return _duplicates; }
        }

        public IEnumerator<KeyValuePair<string, HeaderField>> GetEnumerator()
        {
            return _ordered.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
