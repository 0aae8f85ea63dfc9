/*
 * Turns a Dbase into bytes and back with a recursive tag-then-payload scheme. WriteValue picks a
 * tag from the value's runtime type and writes the payload with BinaryWriter, and ReadValue reads
 * the tag back and rebuilds the value. Encode writes the whole Dbase as one TDbase value, and
 * Decode reads one value from the given slice and returns it as a Dbase. Types do not survive
 * exactly: short, ushort and byte come back as int, and any list of Dbase or int comes back as an
 * array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Swift.Lib
{
    /// <summary>
    /// Binary encoding of a Dbase for the wire: a tag byte, then the value. Lists travel as arrays.
    /// </summary>
    public static class DbaseCodec
    {
        /// <summary>
        /// These byte values are the wire format shared by both ends. Writer and reader must agree
        /// on every one of them, or decoding reads the wrong payload.
        /// </summary>
        private const byte TNull = 0, TInt = 1, TLong = 2, TBool = 3, TString = 4, TDbase = 5, TDbaseArray = 6, TIntArray = 7;

        public static byte[] Encode(Dbase db)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // The top value carries its own TDbase tag, which Decode's cast depends on.
            WriteValue(w, db);
            w.Flush();
            return ms.ToArray();
        }

        public static Dbase Decode(byte[] data, int offset, int count)
        {
            var r = new BinaryReader(new MemoryStream(data, offset, count));
            // If the first value is not a Dbase, the as-cast gives null instead of throwing. Bytes
            // after that first value are ignored.
            return ReadValue(r) as Dbase;
        }

        private static void WriteValue(BinaryWriter w, object v)
        {
            if (v == null)
                w.Write(TNull);
            else if (v is int || v is short || v is ushort || v is byte)
            {
                w.Write(TInt);
                // Narrow integer types are widened to a four-byte int, so they decode as int.
                w.Write(Convert.ToInt32(v));
            }
            else if (v is long)
            {
                w.Write(TLong);
                w.Write((long)v);
            }
            else if (v is bool)
            {
                w.Write(TBool);
                w.Write((bool)v);
            }
            else if (v is string)
            {
                w.Write(TString);
                // BinaryWriter prefixes the string with its UTF-8 byte length as a 7-bit encoded
                // integer, which is the layout ReadString expects.
                w.Write((string)v);
            }
            else if (v is Dbase)
            {
                var db = (Dbase)v;
                w.Write(TDbase);
                // The count comes first so the reader knows how many key/value pairs follow. For
                // example, {a: 1} is tag 5, count 1, key "a", then tag 1 and the four bytes of 1.
                w.Write(db.Count);
                foreach (var kv in db)
                {
                    w.Write(kv.Key);
                    WriteValue(w, kv.Value);
                }
            }
            else if (v is IEnumerable<Dbase>)
            {
                // The sequence is copied to learn its count before any element is written. Each
                // element carries its own tag, so a null element goes out as TNull.
                var lst = new List<Dbase>((IEnumerable<Dbase>)v);
                w.Write(TDbaseArray);
                w.Write(lst.Count);
                foreach (var db in lst)
                    WriteValue(w, db);
            }
            else if (v is IEnumerable<int>)
            {
                // Int array elements are written bare, with no tag each, so the reader takes
                // exactly count four-byte values.
                var lst = new List<int>((IEnumerable<int>)v);
                w.Write(TIntArray);
                w.Write(lst.Count);
                foreach (var i in lst)
                    w.Write(i);
            }
            else
                throw new ArgumentException("Dbase cannot carry a value of type " + v.GetType().Name);
        }

        private static object ReadValue(BinaryReader r)
        {
            byte tag = r.ReadByte();
            switch (tag)
            {
                case TNull: return null;
                case TInt: return r.ReadInt32();
                case TLong: return r.ReadInt64();
                case TBool: return r.ReadBoolean();
                case TString: return r.ReadString();
                case TDbase:
                    {
                        var db = new Dbase();
                        int n = r.ReadInt32();
                        for (int i = 0; i < n; i++)
                        {
                            string key = r.ReadString();
                            // Using the indexer setter means a repeated key overwrites the earlier
                            // value instead of throwing.
                            db[key] = ReadValue(r);
                        }
                        return db;
                    }
                case TDbaseArray:
                    {
                        var arr = new Dbase[r.ReadInt32()];
                        for (int i = 0; i < arr.Length; i++)
                            arr[i] = (Dbase)ReadValue(r);
                        return arr;
                    }
                case TIntArray:
                    {
                        var arr = new int[r.ReadInt32()];
                        for (int i = 0; i < arr.Length; i++)
                            arr[i] = r.ReadInt32();
                        return arr;
                    }
                default:
                    // An unknown tag stops decoding with an exception. A buffer that ends too
                    // early makes BinaryReader throw EndOfStreamException instead.
                    throw new InvalidDataException("unknown Dbase tag " + tag);
            }
        }
    }
}
