/*
 * Reads an ASCII DXF file into three collections that a page loader walks afterwards: layer
 * colours, named block definitions and the top-level entities. LoadFile buffers the whole input,
 * decodes it (detecting UTF-8 or Shift_JIS when no encoding is given), splits it into code/value
 * pairs and hands them to Parse. Parse is a single pass that tracks the current section, table,
 * block and entity. Each stream load clears the previous result first, so a false return leaves
 * all three collections empty. Entities keep their raw pairs and are read later through the typed
 * getters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Belnedex.Utilities
{
    /// <summary>
    /// A DXF file read into its layers, blocks and entities (ASCII DXF: group code and value on
    /// alternate lines).
    /// </summary>
    public class DirectDXFStream
    {
        /// <summary>One entity: its type (LINE, ARC ...) and its group pairs in file order.</summary>
        internal class Entity
        {
            /// <summary>
            /// The trimmed code-0 value that opened the entity.
            /// </summary>
            public string Type;
            /// <summary>
            /// Values are kept untrimmed. Pairs that Parse consumes itself (block headers, layer
            /// records) never land here.
            /// </summary>
            public readonly List<KeyValuePair<int, string>> Pairs = new List<KeyValuePair<int, string>>();

            /// <summary>
            /// Returns the first pair with the code, untrimmed. A repeating code, such as 10 in an
            /// LWPOLYLINE, yields only its first value here.
            /// </summary>
            public string GetText(int code, string defaultValue = null)
            {
                foreach (var pair in Pairs)
                {
                    if (pair.Key == code)
                    {
                        return pair.Value;
                    }
                }
                return defaultValue;
            }

            /// <summary>
            /// Falls back to defaultValue both when the code is missing and when its text is no
            /// number under invariant culture. For example, "2.5 " gives 2.5 after the trim, while
            /// "abc" gives the default.
            /// </summary>
            public double GetDouble(int code, double defaultValue = 0)
            {
                string text = GetText(code);
                return text != null && double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : defaultValue;
            }

            /// <summary>
            /// Same fallback as GetDouble; a value such as "1.0" does not parse as Integer and
            /// yields defaultValue.
            /// </summary>
            public int GetInt(int code, int defaultValue = 0)
            {
                string text = GetText(code);
                return text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
            }

            /// <summary>All values of a code, in order (the vertices of an LWPOLYLINE).</summary>
            public List<double> GetDoubles(int code)
            {
                // Values that fail to parse are skipped, so the list can be shorter than the
                // number of pairs with that code.
                var values = new List<double>();
                foreach (var pair in Pairs)
                {
                    if (pair.Key == code && double.TryParse(pair.Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                    {
                        values.Add(value);
                    }
                }
                return values;
            }
        }

        /// <summary>A block definition: its base point and entities.</summary>
        internal class Block
        {
            public double BaseX;
            public double BaseY;
            public readonly List<Entity> Entities = new List<Entity>();
        }

        /// <summary>Layer name (upper case) to colour index; negative when the layer is off.</summary>
        internal Dictionary<string, int> Layers { get; } = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Keyed by the code-2 name read after BLOCK; a later block with the same name replaces the
        /// earlier one. Lookups ignore case.
        /// </summary>
        internal Dictionary<string, Block> Blocks { get; } = new Dictionary<string, Block>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Entities of the ENTITIES section in file order; entities inside a block go to that Block
        /// instead.
        /// </summary>
        internal List<Entity> Entities { get; } = new List<Entity>();

        /// <summary>Reads the file; false when it cannot be read or is no DXF.</summary>
        /// <param name="encoding">Encoding of the text; null: UTF-8 when the bytes are valid UTF-8, else Shift_JIS (code page 932).</param>
        public bool LoadFile(string filePath, Encoding encoding)
        {
            // A missing file returns false before the collections are cleared, so the previous
            // result stays.
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return false;
            }
            using (var stream = File.OpenRead(filePath))
            {
                return LoadFile(stream, encoding);
            }
        }

        /// <summary>Reads the stream; false when it is no DXF.</summary>
        /// <param name="encoding">Encoding of the text; null: UTF-8 when the bytes are valid UTF-8, else Shift_JIS (code page 932).</param>
        public bool LoadFile(Stream stream, Encoding encoding)
        {
            Layers.Clear();
            Blocks.Clear();
            Entities.Clear();

            // The whole stream is buffered because encoding detection needs every byte before
            // decoding. It is read from its current position and is not closed here.
            byte[] bytes;
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                bytes = memory.ToArray();
            }
            string text = (encoding ?? DetectEncoding(bytes)).GetString(bytes);

            var pairs = new List<KeyValuePair<int, string>>();
            using (var reader = new StringReader(text))
            {
                string codeLine;
                // Lines are taken two at a time: a code line, then its value line. An odd number
                // of lines, or a code line that is not an integer after trimming, fails the whole
                // load. For example, the lines "0", "SECTION", "2" end without a value and return
                // false.
                while ((codeLine = reader.ReadLine()) != null)
                {
                    string value = reader.ReadLine();
                    if (value == null || !int.TryParse(codeLine.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int code))
                    {
                        return false;
                    }
                    // Values are stored untrimmed; Parse trims its own copy for matching.
                    pairs.Add(new KeyValuePair<int, string>(code, value));
                }
            }
            // Empty text has no pairs and counts as no DXF.
            if (pairs.Count == 0)
            {
                return false;
            }

            Parse(pairs);
            return true;
        }

        /// <summary>
        /// Decodes once with a throwing UTF-8 decoder only to test validity. Any invalid sequence
        /// selects code page 932; pure ASCII is valid UTF-8 and so decodes as UTF-8.
        /// </summary>
        private static Encoding DetectEncoding(byte[] bytes)
        {
            try
            {
                new UTF8Encoding(false, true).GetString(bytes);
                return new UTF8Encoding(false);
            }
            catch (DecoderFallbackException)
            {
                return Encoding.GetEncoding(932);
            }
        }

        /// <summary>
        /// Section and table names come from the first code-2 pair after SECTION or TABLE. Only
        /// LAYER records in the LAYER table, BLOCK headers, and entities inside ENTITIES or a block
        /// open an entity. Pairs that arrive while no entity is open (HEADER variables, other
        /// tables, ENDBLK data) are dropped.
        /// </summary>
        private void Parse(List<KeyValuePair<int, string>> pairs)
        {
            string section = null;
            string table = null;
            Block block = null;
            Entity entity = null;
            string layerName = null;

            foreach (var pair in pairs)
            {
                string value = pair.Value.Trim();
                if (pair.Key == 0)
                {
                    // Every code-0 record closes the previous entity and layer record, whether or
                    // not it opens a new one.
                    entity = null;
                    layerName = null;
                    switch (value)
                    {
                        case "SECTION":
                            // The name comes from the next code 2, picked up by the section ==
                            // null check below.
                            section = null;
                            continue;
                        case "ENDSEC":
                            section = null;
                            continue;
                        case "TABLE":
                            table = null;
                            continue;
                        case "ENDTAB":
                            table = null;
                            continue;
                        case "BLOCK":
                            // A pseudo entity of type BLOCK collects the block's name and base
                            // point; it is stored in no list.
                            block = new Block();
                            entity = new Entity { Type = "BLOCK" };
                            continue;
                        case "ENDBLK":
                            // After ENDBLK, new entities go back to the top-level list.
                            block = null;
                            continue;
                        case "EOF":
                            // Pairs after EOF are ignored.
                            return;
                    }

                    if (section == "TABLES" && table == "LAYER" && value == "LAYER")
                    {
                        // Layer records feed Layers and are not kept as entities.
                        entity = new Entity { Type = "LAYER" };
                    }
                    else if (section == "ENTITIES" || (section == "BLOCKS" && block != null))
                    {
                        entity = new Entity { Type = value };
                        (block != null ? block.Entities : Entities).Add(entity);
                    }
                    continue;
                }

                // Once a section is named, code 2 falls through to the open entity, for instance
                // the block name of an INSERT.
                if (pair.Key == 2 && section == null)
                {
                    section = value;
                    continue;
                }
                if (pair.Key == 2 && section == "TABLES" && table == null)
                {
                    table = value;
                    continue;
                }
                if (entity == null)
                {
                    continue;
                }

                if (entity.Type == "BLOCK")
                {
                    if (pair.Key == 2)
                    {
                        // The block is registered as soon as its name is read. Base point codes
                        // may come before or after the name, since both write to the same Block.
                        Blocks[value] = block;
                    }
                    else if (pair.Key == 10)
                    {
                        block.BaseX = ParseDouble(value);
                    }
                    else if (pair.Key == 20)
                    {
                        block.BaseY = ParseDouble(value);
                    }
                    continue;
                }
                if (entity.Type == "LAYER")
                {
                    if (pair.Key == 2)
                    {
                        layerName = value;
                        // 7 is the colour used when the layer record has no code 62.
                        Layers[layerName] = 7;
                    }
                    else if (pair.Key == 62 && layerName != null)
                    {
                        // Parsed as a double and truncated, so "-7" stays -7 (layer off) and "3.0"
                        // gives 3.
                        Layers[layerName] = (int)ParseDouble(value);
                    }
                    continue;
                }
                // Only pairs of real entities reach here, in file order.
                entity.Pairs.Add(new KeyValuePair<int, string>(pair.Key, pair.Value));
            }
        }

        /// <summary>
        /// Any text that is not a number reads as 0, so a bad base point or colour becomes 0.
        /// </summary>
        private static double ParseDouble(string text)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;
        }
    }
}
