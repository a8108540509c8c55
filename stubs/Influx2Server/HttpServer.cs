// Stand-in InfluxDB 2 server for runs of this project (a small server written for it, no InfluxDB
// code). It is no Flux engine: it keeps in memory the points written through /api/v2/write (line
// protocol) and answers /api/v2/query with annotated CSV of all the points of the bucket that the
// query's from(bucket: "...") names, one table per series (measurement, tags, field) in time order,
// each cut to its first n points where the query has limit(n: ...). The rest of the query (range,
// filter, group, keep, sort) is not read; tokens and orgs are not checked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Influx2Server
{
    /// <summary>
    /// One field value of a written point.
    /// </summary>
    public sealed class Point
    {
        public string Measurement { get; set; }
        public SortedDictionary<string, string> Tags { get; set; }
        public string Field { get; set; }
        public object Value { get; set; }
        public DateTime Time { get; set; }
    }

    public sealed class HttpServer
    {
        private readonly Dictionary<string, List<Point>> _buckets = new Dictionary<string, List<Point>>();

        public async Task RunAsync(int port, CancellationToken cancellationToken)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            using (cancellationToken.Register(listener.Stop))
            {
                try
                {
                    for (;;)
                        Serve(await listener.GetContextAsync().ConfigureAwait(false));
                }
                catch (Exception) when (cancellationToken.IsCancellationRequested)
                {
                }
            }
        }

        /// <summary>
        /// The points held for a bucket, in the order they were written.
        /// </summary>
        public List<Point> Points(string bucket)
        {
            lock (_buckets)
                return _buckets.TryGetValue(bucket, out var held) ? held.ToList() : new List<Point>();
        }

        private void Serve(HttpListenerContext exchange)
        {
            var request = exchange.Request;
            var response = exchange.Response;
            try
            {
                var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                if (request.Url.AbsolutePath == "/api/v2/write")
                {
                    Write(request.QueryString["bucket"], body, request.QueryString["precision"] ?? "ns");
                    response.StatusCode = 204;
                }
                else if (request.Url.AbsolutePath == "/api/v2/query")
                {
                    response.ContentType = "text/csv; charset=utf-8";
                    response.OutputStream.Write(Encoding.UTF8.GetBytes(Query(JsonDocument.Parse(body).RootElement.GetProperty("query").GetString())));
                }
                else
                    response.StatusCode = 404;
            }
            catch (Exception e)
            {
                response.StatusCode = 400;
                response.ContentType = "application/json";
                response.OutputStream.Write(JsonSerializer.SerializeToUtf8Bytes(new { code = "invalid", message = e.Message }));
            }
            response.Close();
        }

        private void Write(string bucket, string lines, string precision)
        {
            var points = new List<Point>();
            foreach (var line in lines.Split('\n').Select(x => x.Trim()).Where(x => x.Length > 0 && x[0] != '#'))
            {
                var parts = Split(line, ' ');
                var key = Split(parts[0], ',');
                var tags = new SortedDictionary<string, string>(StringComparer.Ordinal);
                foreach (var tag in key.Skip(1).Select(x => Split(x, '=')))
                    tags[Unescape(tag[0])] = Unescape(tag[1]);
                var time = DateTime.UtcNow;
                if (parts.Count > 2)
                {
                    var stamp = long.Parse(parts[2], CultureInfo.InvariantCulture);
                    time = DateTime.UnixEpoch.AddTicks(precision == "s" ? stamp * TimeSpan.TicksPerSecond : precision == "ms" ? stamp * TimeSpan.TicksPerMillisecond : precision == "us" ? stamp * 10 : stamp / 100);
                }
                foreach (var field in Split(parts[1], ',').Select(x => Split(x, '=')))
                    points.Add(new Point { Measurement = Unescape(key[0]), Tags = tags, Field = Unescape(field[0]), Value = ParseValue(field[1]), Time = time });
            }
            lock (_buckets)
            {
                if (!_buckets.TryGetValue(bucket, out var held))
                    _buckets[bucket] = held = new List<Point>();
                held.AddRange(points);
            }
        }

        private string Query(string flux)
        {
            var bucket = Regex.Match(flux, @"from\s*\(\s*bucket\s*:\s*""((?:[^""\\]|\\.)*)""");
            if (!bucket.Success)
                throw new FormatException("The stand-in answers only queries that start from(bucket: \"...\")");
            var limit = Regex.Match(flux, @"limit\s*\(\s*n\s*:\s*(\d+)");
            var n = limit.Success ? int.Parse(limit.Groups[1].Value, CultureInfo.InvariantCulture) : int.MaxValue;

            var csv = new StringBuilder();
            var table = 0;
            foreach (var series in Points(Unescape(bucket.Groups[1].Value)).OrderBy(x => x.Time).GroupBy(x => (x.Measurement, string.Join(",", x.Tags), x.Field)))
            {
                var first = series.First();
                var type = first.Value is double ? "double" : first.Value is long ? "long" : first.Value is bool ? "boolean" : "string";
                var tags = first.Tags.Keys.ToList();
                csv.Append("#datatype,string,long,dateTime:RFC3339,").Append(type).Append(",string,string").Append(string.Concat(tags.Select(_ => ",string"))).Append("\r\n");
                csv.Append("#group,false,false,false,false,true,true").Append(string.Concat(tags.Select(_ => ",true"))).Append("\r\n");
                csv.Append("#default,_result,,,,,").Append(string.Concat(tags.Select(_ => ","))).Append("\r\n");
                csv.Append(",result,table,_time,_value,_field,_measurement").Append(string.Concat(tags.Select(x => "," + Cell(x)))).Append("\r\n");
                foreach (var point in series.Take(n))
                {
                    var value = Convert.ToString(point.Value, CultureInfo.InvariantCulture);
                    csv.Append(",,").Append(table).Append(',').Append(point.Time.ToString("yyyy-MM-dd'T'HH:mm:ss.FFFFFFF'Z'", CultureInfo.InvariantCulture))
                        .Append(',').Append(Cell(point.Value is bool ? value.ToLowerInvariant() : value)).Append(',').Append(Cell(point.Field)).Append(',').Append(Cell(point.Measurement))
                        .Append(string.Concat(tags.Select(x => "," + Cell(point.Tags[x])))).Append("\r\n");
                }
                csv.Append("\r\n");
                table++;
            }
            return csv.ToString();
        }

        /// <summary>
        /// Splits at each separator that is neither escaped by a backslash nor inside a quoted string;
        /// the parts keep their escapes.
        /// </summary>
        private static List<string> Split(string text, char separator)
        {
            var parts = new List<string>();
            var start = 0;
            var quoted = false;
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\')
                    i++;
                else if (text[i] == '"')
                    quoted = !quoted;
                else if (text[i] == separator && !quoted)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(text.Substring(start));
            return parts;
        }

        private static string Unescape(string text) => Regex.Replace(text, @"\\(.)", "$1");

        private static object ParseValue(string text)
        {
            if (text.StartsWith('"'))
                return Unescape(text.Substring(1, text.Length - 2));
            if (text.EndsWith('i') || text.EndsWith('u'))
                return long.Parse(text.Substring(0, text.Length - 1), CultureInfo.InvariantCulture);
            if (new[] { "t", "T", "true", "True", "TRUE" }.Contains(text))
                return true;
            if (new[] { "f", "F", "false", "False", "FALSE" }.Contains(text))
                return false;
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        private static string Cell(string text) =>
            text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
    }
}
