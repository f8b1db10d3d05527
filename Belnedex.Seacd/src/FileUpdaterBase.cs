/*
 * Fetches text and files over HTTP, compares two date strings and joins URL parts, and defines a
 * WebClient subclass that gives each request a fixed timeout. The two-URL DownloadText tries the
 * primary address and falls back to the secondary one when the result is still empty. The one-URL
 * overload does the actual read through WebClientWithTimeOut, using DownloadtimeOutSecond. The
 * download helpers catch every exception and report failure as an empty string or false instead of
 * throwing. The nested argument classes and the Cancel flag are not read by the static helpers
 * here.
 */
using System;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using System.Threading;

namespace Belnedex.Seacd
{
    public class FileUpdaterBase
    {

        /// <summary>
        /// Base argument type that carries only a Status flag; DownloadRunWorkerAsyncArgument adds
        /// the details of a single download.
        /// </summary>
        protected class RunWorkerAsyncArgument
        {
            public RunWorkerAsyncArgument()
            { }

            public bool Status { get; set; }
        }
        protected class DownloadRunWorkerAsyncArgument : RunWorkerAsyncArgument
        {
            /// <summary>
            /// Source URI, target path, Count and Max are set only here and are read-only
            /// afterwards.
            /// </summary>
            public DownloadRunWorkerAsyncArgument( string uri, string filePath, int count, int max )
            {
                this.Uri = uri;
                this.FilePath = filePath;
                this.Count = count;
                this.Max = max;
            }

            public string Uri { get; }
            public string FilePath { get; }
            public int Count { get; }
            public int Max { get; }
        }
        
        /// <summary>
        /// Given in seconds; WebClientWithTimeOut multiplies it by 1000, so every request made by
        /// DownloadText gets a 5000 ms timeout.
        /// </summary>
        private const int DownloadtimeOutSecond = 5;
        
        public bool Cancel { get; set; }


        /// <summary>
        /// 汎用リソースを１つ読み込み
        /// </summary>
        /// <param name="primaryUrl">プライマリURL</param>
        /// <param name="secondaryUrl">セカンダリURL</param>
        /// <returns></returns>
        public static string DownloadText( string primaryUrl, string secondaryUrl, System.Text.Encoding enc = null )
        {
            string downloadText = "";
            try
            {
                // A null or empty primary URL is skipped. The secondary URL is tried whenever the
                // text is still empty, so a primary that returns an empty body also causes the
                // fallback.
                if ( !string.IsNullOrEmpty( primaryUrl ) )
                {
                    downloadText = FileUpdaterBase.DownloadText( primaryUrl, enc );
                }

                if ( downloadText.Length == 0 && !string.IsNullOrEmpty( secondaryUrl ) )
                {
                    downloadText = FileUpdaterBase.DownloadText( secondaryUrl, enc );
                }
            }
            catch
            {
            }
            // The single-URL overload already catches its own errors, so this returns "" when
            // neither address produced any text.
            return downloadText;

        }

        public static string DownloadText( string uri, System.Text.Encoding enc = null )
        {
            // UTF-8 by default. The StreamReader below reads with this encoding.
            if ( enc == null ) enc = System.Text.Encoding.UTF8;

            string downloadText = "";
            try
            {
                // Going through the timeout wrapper means OpenRead fails after
                // DownloadtimeOutSecond instead of waiting for the framework default.
                using ( var wc = new FileUpdaterBase.WebClientWithTimeOut( FileUpdaterBase.DownloadtimeOutSecond ) )
                {
                    wc.Encoding = enc;
                    using ( Stream st = wc.OpenRead( uri ) )
                    {
                        // If the stream is not readable, the method returns "" just as it does on
                        // failure.
                        if ( st.CanRead )
                        {
                            using ( System.IO.StreamReader stRead = new StreamReader( st, enc ) )
                            {
                                downloadText = stRead.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // Any network or decoding failure also gives "", so callers cannot tell a failed
            // request from an empty body.
            return downloadText;
        }

        public static bool DownloadFile( string uri, string filePath )
        {
            bool result = false;

            try
            {
                decimal _totalReadLen;
                _totalReadLen = 0;
                // This is a plain HttpWebRequest, so the 5-second timeout of WebClientWithTimeOut
                // does not apply and the framework's default request timeout is used.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create( uri );
                HttpWebResponse res = (HttpWebResponse)req.GetResponse();

                byte[] bytes = new byte[1024];

                using ( Stream reader = res.GetResponseStream() )
                {
                    // FileMode.Create truncates an existing file at filePath. If the copy throws
                    // partway through, the partly written file stays on disk and the method
                    // returns false.
                    using ( FileStream write = new FileStream( filePath, FileMode.Create, FileAccess.Write ) )
                    {
                        while ( true )
                        {
                            // Copies in 1024-byte chunks until Read returns 0, which marks the end
                            // of the response stream.
                            int readLen = reader.Read( bytes, 0, bytes.Length );
                            if ( readLen == 0 )
                                break;
                            write.Write( bytes, 0, readLen );
                            _totalReadLen += bytes.Length;
                        }
                    }
                }
                // Reached only after the whole stream has been copied and both streams have been
                // closed by their using blocks.
                result = true;
            }
            catch
            {
            }

            return result;
        }


        public class WebClientWithTimeOut : WebClient
        {
            /// <summary>
            /// <para>コンストラクタ</para>
            /// </summary>
            /// <param name="timeOutSecond">タイムアウト設定値(秒)</param>
            public WebClientWithTimeOut( int timeOutSecond ) : base()
            {
                // Converts seconds to the milliseconds that WebRequest.Timeout expects; for
                // example, 5 becomes 5000.
                this.TimeOut = timeOutSecond * 1000;
            }

            /// <summary>
            /// <para>タイムアウト設定値(ms)</para>
            /// </summary>
            protected virtual int TimeOut { get; set; }

            /// <summary>
            /// <para>WebRequestを生成する</para>
            /// </summary>
            /// <param name="address">WebRequestへ与えるURLを示すUri</param>
            /// <returns></returns>
            protected override WebRequest GetWebRequest( Uri address )
            {
                WebRequest request = base.GetWebRequest( address );
                // WebClient calls GetWebRequest for each operation, so this timeout applies to
                // every request the client makes, including OpenRead.
                request.Timeout = this.TimeOut;

                return request;
            }
        }


        /// <summary>
        /// Parses both strings with the invariant culture, treating them as local time. Returns 0
        /// when they are equal, 1 when the first is earlier, and -1 when the first is later or
        /// either string fails to parse. For example, "2020/01/01" against "2020/02/01" returns 1.
        /// </summary>
        public static int CompareDateTime( string dateTimeStr1, string dateTimeStr2 )
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            DateTime date1;
            DateTime date2;
            bool s1 = DateTime.TryParse( dateTimeStr1, ci, System.Globalization.DateTimeStyles.AssumeLocal, out date1 );
            bool s2 = DateTime.TryParse( dateTimeStr2, ci, System.Globalization.DateTimeStyles.AssumeLocal, out date2 );

            int ret = -1;
            if ( s1 && s2 )
            {
                if ( date1 == date2 )
                {
                    ret = 0;
                }
                else if ( date1 < date2 )
                {
                    ret = 1;
                }
            }

            return ret;
        }

        public static string CombineUrl( string url1, string url2 )
        {
            string url = "";
            // Adds a separator only when url1 does not already end with "/"; a leading slash on
            // url2 is kept as it is. For example, "base" and "f.txt" give "base/f.txt", and
            // "base/" and "/f.txt" give "base//f.txt". A null url1 throws at EndsWith.
            if ( url1.EndsWith( "/" ) )
            {
                url = url1 + url2;
            }
            else
            {
                url = url1 + "/" + url2;
            }
            return url;
        }

    }
}
