/*
 * Holds a data set's format version and update time as strings, writes any instance to JSON and
 * reads it back with DataContractJsonSerializer, and orders instances by parsed version first and
 * parsed update time second. Two converters parse the strings and fall back to fixed values when
 * parsing fails. Every comparison operator goes through those converters, so records with
 * malformed strings still compare instead of throwing. The operators also rank null below any
 * instance, so callers can compare candidates that may be null without checking first.
 */
using System;
using System.Text;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Globalization;

namespace Belnedex.EqDataModel
{
    [DataContract]
    public class EqDataInfo
    {
        [DataMember]
        public string FormatVersion { get; set; }

        [DataMember]
        public string UpdateDateTime { get; set; }

        /// <summary>
        /// When FormatVersion is null or not parseable, the result keeps all four parts at
        /// int.MaxValue. Such a record sorts above every parseable version, and two unparseable
        /// records compare equal to each other.
        /// </summary>
        public Version ToFormatVersion()
        {
            Version dataFormatVersion = new Version(int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue);
            try
            {
                dataFormatVersion = new Version(FormatVersion);
            }
            catch
            {
            }
            return dataFormatVersion;
        }

        /// <summary>
        /// Parsing uses the invariant culture. Any failure, including a null string, yields
        /// DateTime.MinValue, so an undated record sorts below every dated one.
        /// EqDataUpdateViewModel checks for MinValue to hide a missing current date.
        /// </summary>
        public DateTime ToUpdateDateTime()
        {
            DateTime dataDateTime = DateTime.MinValue;
            try
            {
                dataDateTime = DateTime.Parse(UpdateDateTime, CultureInfo.InvariantCulture);
            }
            catch
            {
            }
            return dataDateTime;
        }

        /// <summary>
        /// The serializer is built for the runtime type, so a derived EqDataReleaseInfo also writes
        /// its FileName. FileMode.Create truncates an existing file. Failures reach the caller as
        /// exceptions, so a return means true.
        /// </summary>
        public bool SaveJsonFile(string filePath)
        {
            bool isSuccess = false;

            try
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Create))
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(GetType());
                    serializer.WriteObject(stream, this);
                }
                
                isSuccess = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return isSuccess;
        }

        /// <summary>
        /// The file is opened read-only with FileShare.None, so opening fails while another handle
        /// holds the file. Open and parse errors both propagate to the caller.
        /// </summary>
        public static T LoadJsonFile<T>(string filePath)
        {
            T info = default(T);

            try
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                    info = (T)serializer.ReadObject(stream);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return info;
        }

        /// <summary>
        /// The text is encoded as UTF-8 before it is deserialized. A null string throws from
        /// GetBytes, and malformed JSON throws from the serializer. CurrentUpdate relies on that
        /// throw to report a bundled zip that lacks the info entry.
        /// </summary>
        public static T LoadJsonString<T>(string json)
        {
            T info = default(T);

            try
            {
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                    info = (T)serializer.ReadObject(stream);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return info;
        }

        /// <summary>
        /// For EqDataInfo arguments this defers to the == operator, which compares parsed version
        /// and parsed date. Any other object falls back to reference equality from object.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            EqDataInfo info = obj as EqDataInfo;
            if ((object)info != null)
            {
                return (info == this);
            }
            else
            {
                return base.Equals(obj);
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two nulls are equal and one null is unequal. Otherwise both parsed fields must match. So
        /// two records whose different strings both fail to parse count as equal, because both fall
        /// back to the same version and MinValue.
        /// </summary>
        public static bool operator ==(EqDataInfo d1, EqDataInfo d2)
        {
            bool isEqual = false;

            if ((object)d1 == null && (object)d2 == null)
            {
                isEqual = true;
            }
            else if ((object)d1 != null && (object)d2 != null)
            {
                if (d1.ToFormatVersion() == d2.ToFormatVersion() &&
                    d1.ToUpdateDateTime() == d2.ToUpdateDateTime())
                {
                    isEqual = true;
                }
            }

            return isEqual;
        }

        public static bool operator !=(EqDataInfo d1, EqDataInfo d2)
        {
            return !(d1 == d2);
        }

        /// <summary>
        /// The order is lexicographic. The version decides, and the date breaks ties only when the
        /// versions are equal. Example: version 1.1 with an older date is greater than version 1.0
        /// with a newer one. A null left side is less than any non-null right side.
        /// </summary>
        public static bool operator <(EqDataInfo d1, EqDataInfo d2)
        {
            bool isLess = false;

            if ((object)d1 == null && (object)d2 != null)
            {
                isLess = true;
            }
            else if ((object)d1 != null && (object)d2 != null)
            {
                if (d1.ToFormatVersion() < d2.ToFormatVersion())
                {
                    isLess = true;
                }
                else if (d1.ToFormatVersion() == d2.ToFormatVersion() &&
                    d1.ToUpdateDateTime() < d2.ToUpdateDateTime())
                {
                    isLess = true;
                }
            }

            return isLess;
        }

        /// <summary>
        /// This mirrors &lt;. A non-null value is greater than null, and two nulls give false.
        /// CurrentUpdate relies on that, so a release always beats an absent bundled or current
        /// set.
        /// </summary>
        public static bool operator >(EqDataInfo d1, EqDataInfo d2)
        {
            bool isGreater = false;

            if ((object)d1 != null && (object)d2 == null)
            {
                isGreater = true;
            }
            else if ((object)d1 != null && (object)d2 != null)
            {
                if (d1.ToFormatVersion() > d2.ToFormatVersion())
                {
                    isGreater = true;
                }
                else if (d1.ToFormatVersion() == d2.ToFormatVersion() &&
                    d1.ToUpdateDateTime() > d2.ToUpdateDateTime())
                {
                    isGreater = true;
                }
            }

            return isGreater;
        }

        /// <summary>
        /// Built from == and &lt;, so two nulls satisfy both &lt;= and &gt;=.
        /// </summary>
        public static bool operator <=(EqDataInfo d1, EqDataInfo d2)
        {
            return (d1 == d2) || (d1 < d2);
        }

        public static bool operator >=(EqDataInfo d1, EqDataInfo d2)
        {
            return (d1 == d2) || (d1 > d2);
        }
    }
}
