/*
 * Holds built-in query templates for PostgreSQL, Flux and ODBC timestamped connectors, and serves
 * connectors through a generated dispatcher template. GetTemplateText ignores any text on the
 * prototype and calls CreateDefaultTemplate with the connector type. The dispatcher it builds
 * includes a sub-template named after the connector's short name and the operation: da-read,
 * da-write or ha-read. Each constant checks ctx.operation itself and throws not-supported for any
 * other value.
 */
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Stores.DataConnectors;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonTimeStampedQueryService : MonRequesterQueryService<IMonTimeStampedSqlPrototype>
    {
        /// <summary>
        /// da-read for PostgreSQL. The timestamp and status columns are prepended, qualified with
        /// tsds_table_res, only when their usage is fieldValue and ctx.columns lacks them. With key
        /// columns, each group's key items become one row of a VALUES list aliased tsds_table_keys;
        /// non-key items are skipped and $notTheFirst places the commas. A lateral subquery sorts
        /// and limits per key row, so two groups with limit 10 can return up to 20 rows, and the
        /// outer order by re-sorts the merged result. Without keys, one plain select carries a
        /// single limit.
        /// </summary>
        public const string PostgreReadTemplate = @"{{ if ctx.operation == ""da-read"" }}select {{ ctx.timestamp_usage == ""fieldValue"" && !ctx.columns.has_timestamp ? xprint.ident ctx.timestamp_column_name ""tsds_table_res."" "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? xprint.ident ctx.status_column_name ""tsds_table_res."" "","" : empty }}{{ for column in ctx.columns }}{{ xprint.ident column.name ""tsds_table_res."" }}{{ if !for.last }},{{ end }}{{ end }}{{ if ctx.columns.has_keys }} from (values {{ for group in ctx.groups }}({{ $notTheFirst = false }}{{ for item in group.items }}{{ if !item.is_key }}{{ continue }}{{ end }}{{ if $notTheFirst == true ~}} , {{~ end }}{{ $notTheFirst = true }}{{ xprint.param item }}{{ end }}){{ if !for.last }},{{ end }}{{ end -}} ) as tsds_table_keys({{ for column in ctx.key_columns }}{{ xprint.ident column.name }}{{ if !for.last }},{{ end }}{{ end }}) join lateral (select * from {{xprint.ident ctx.schema_name }}.{{xprint.ident ctx.table_name }} tsds_table_raw where {{ for column in ctx.key_columns -}} tsds_table_raw.{{ xprint.ident column.name }} = tsds_table_keys.{{ xprint.ident column.name }}{{ if !for.last }} and {{ end }}{{ end }} order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.sort_order }} limit {{ctx.limit}}) tsds_table_res on true order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.sort_order }}{{ else }} from {{xprint.ident ctx.schema_name }}.{{xprint.ident ctx.table_name }} tsds_table_res order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.sort_order }} limit {{ctx.limit}}{{ end }}{{ else }}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}";

        /// <summary>
        /// da-write for PostgreSQL. When ctx.groups.is_aligned, one multi-row insert is built, its
        /// column list taken from ctx.columns and keeping only key and field columns. Otherwise
        /// each group gets its own insert ending in a semicolon, with columns from that group's
        /// items and has_timestamp/has_status tested per group, so three groups yield three
        /// statements. In both forms a missing timestamp column under fieldValue usage is filled
        /// with now(), and a missing status column with 0. Both go first, matching the column list
        /// order.
        /// </summary>
        public const string PostgreWriteTemplate = @"{{ if ctx.operation == ""da-write"" }}{{ if ctx.groups.is_aligned }}insert into {{xprint.ident ctx.schema_name }}.{{xprint.ident ctx.table_name }} ({{ ctx.timestamp_usage == ""fieldValue"" && !ctx.columns.has_timestamp ? xprint.ident ctx.timestamp_column_name null "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? xprint.ident ctx.status_column_name null "","" : empty }}{{ $notTheFirst = false }}{{ for column in ctx.columns }}{{ if !column.is_key && !column.is_field }}{{ continue }}{{ end }}{{ if $notTheFirst == true ~}} , {{~ end }}{{ $notTheFirst = true }}{{ xprint.ident column.name }}{{ end }}) values {{ for group in ctx.groups }}({{ ctx.timestamp_usage == ""fieldValue"" && !ctx.columns.has_timestamp ? ""now(),"" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? ""0,"" : empty }}{{ for item in group.items }}{{ xprint.param item }}{{- if !for.last }},{{ end }}{{ end }}){{- if !for.last }},{{ end }}{{ end }}{{ else }}{{ for group in ctx.groups }}insert into {{xprint.ident ctx.schema_name }}.{{xprint.ident ctx.table_name }} ({{ ctx.timestamp_usage == ""fieldValue"" && !group.has_timestamp ? xprint.ident ctx.timestamp_column_name null "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !group.has_status ? xprint.ident ctx.status_column_name null "","" : empty }}{{ $notTheFirst = false }}{{ for item in group.items }}{{ if !item.is_key && !item.is_field }}{{ continue }}{{ end }}{{ if $notTheFirst == true ~}} , {{~ end }}{{ $notTheFirst = true }}{{ xprint.ident item.column.name }}{{ end }}) values ({{ ctx.timestamp_usage == ""fieldValue"" && !group.has_timestamp ? ""now(),"" : empty }}{{ ctx.status_usage == ""fieldValue"" && !group.has_status ? ""0,"" : empty }}{{ for item in group.items }}{{ xprint.param item }}{{- if !for.last }},{{ end }}{{ end }});{{- end }}{{ end }}{{ else }}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}";

        /// <summary>
        /// ha-read for PostgreSQL, rendered per stage. where_expr is captured first. The data stage
        /// bounds the timestamp by next_start_time (&gt;= when start_time equals left_bound_time,
        /// else &gt;) and by next_end_time (&lt;= when end_time equals left_bound_time, else &lt;),
        /// joined with ctx.fmt.and_operator. Left-bound takes &lt; start_time forward, or &gt;
        /// end_time backward. Right-bound takes &gt;= end_time forward, &lt;= start_time backward,
        /// or &gt; end_time when is_identical_time. Unknown labels throw. The timestamp column is
        /// added whenever missing, and limit appears only when stage.limit is set, applied per key
        /// row through the lateral join.
        /// </summary>
        public const string PostgreReadHistoryTemplate = @"{{ if ctx.operation == ""ha-read"" }}{{ capture where_expr }}{{ if ctx.stage.label == ""data"";if ctx.stage.start_time != null;xprint.ident ctx.timestamp_column_name;ctx.stage.start_time == ctx.stage.left_bound_time ? "" >= "" : "" > "";xprint.param { param_ident: ""nextStartTime"", param_value: ctx.stage.next_start_time, is_timestamp: true };end;if ctx.stage.end_time != null;if ctx.stage.start_time != null; "" "" + ctx.fmt.and_operator + "" ""; end;xprint.ident ctx.timestamp_column_name;ctx.stage.end_time == ctx.stage.left_bound_time ? "" <= "" : "" < "";xprint.param { param_ident: ""nextEndTime"", param_value: ctx.stage.next_end_time, is_timestamp: true };end;else if ctx.stage.label == ""left-bound"";xprint.ident ctx.timestamp_column_name;(ctx.stage.is_forward) ? ("" < "" + xprint.param { param_ident: ""startTime"", param_value: ctx.stage.start_time, is_timestamp: true }) : ("" > "" + xprint.param { param_ident: ""endTime"", param_value: ctx.stage.end_time, is_timestamp: true });else if ctx.stage.label == ""right-bound"";xprint.ident ctx.timestamp_column_name;if !ctx.stage.is_identical_time;(ctx.stage.is_forward) ? ("" >= "" + xprint.param { param_ident: ""endTime"", param_value: ctx.stage.end_time, is_timestamp: true }) : ("" <= "" + xprint.param { param_ident: ""startTime"", param_value: ctx.stage.start_time, is_timestamp: true });else; "" > "" + xprint.param { param_ident: ""endTime"", param_value: ctx.stage.end_time, is_timestamp: true }; end;else; xutils.throw_not_supported ""Operation is not supported: operation = "" + ctx.operation + "", stage = "" + ctx.stage.label; end; }}{{ end }}select {{ !ctx.columns.has_timestamp ? xprint.ident ctx.timestamp_column_name ""tsds_table_res."" "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? xprint.ident ctx.status_column_name ""tsds_table_res."" "","" : empty }}{{ for column in ctx.columns }}{{ xprint.ident column.name ""tsds_table_res."" }}{{ if !for.last }},{{ end }}{{ end }}{{ if ctx.columns.has_keys }} from (values {{ for group in ctx.groups }}({{ for item in group.keys }}{{ xprint.param item }}{{ if !for.last }},{{ end }}{{ end }}){{ if !for.last }},{{ end }}{{ end -}} ) as tsds_table_keys({{ for column in ctx.key_columns }}{{ xprint.ident column.name }}{{ if !for.last }},{{ end }}{{ end }}) join lateral (select * from {{xprint.ident ctx.schema_name}}.{{ xprint.ident ctx.table_name }} tsds_table_raw where ({{ for column in ctx.key_columns -}} tsds_table_raw.{{ xprint.ident column.name }} = tsds_table_keys.{{ xprint.ident column.name }}{{ if !for.last }} and {{ end }}{{ end }}) and ({{ where_expr }}) order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.stage.sort_order }}{{ ctx.stage.limit != null ? "" limit "" + ctx.stage.limit : empty }}) tsds_table_res on true order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.stage.sort_order }}{{ else }} from {{xprint.ident ctx.schema_name }}.{{xprint.ident ctx.table_name }} tsds_table_res where {{ where_expr }} order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.stage.sort_order }}{{ ctx.stage.limit != null ? "" limit "" + ctx.stage.limit : empty }}{{ end }}{{ else }}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}";

        /// <summary>
        /// da-read in Flux. The escape lists are stored in ctx.fmt before any literal is printed,
        /// so xprint.literal escapes values with them. Key filters are ORed across groups and ANDed
        /// within a group: groups {a=1,b=2} and {a=3} give (a=1 and b=2) or (a=3). Grouping by
        /// _field plus the key columns other than _field makes one table per field and key tuple,
        /// and Flux sort and limit act per table, so ctx.limit caps each series rather than the
        /// total. keep always retains _field, _time and _value, and skips listed columns with those
        /// names so they are not named twice.
        /// </summary>
        public const string Influx2XReadTemplate = @"{{ if ctx.operation == ""da-read"" }}{{ cfe = [""\x22"", ""\x5C"", ""${""] }}{{ es = [""\x5C\x22"", ""\x5C\x5C"", ""\x5C${""] }}{{ ctx.fmt.chars_for_escaping = cfe; ctx.fmt.escape_seq = es; }}from(bucket: ""{{ ctx.schema_name }}"")
|> range(start: 0, stop: 99999999999)
|> filter(fn: (r) => r._measurement == ""{{ ctx.table_name }}"") {{ if ctx.columns.has_keys ~}} |> filter(fn: (r) => {{ for group in ctx.groups ~}} ({{ for item in group.keys }}r.{{ item.column.name }} == {{ xprint.literal item }}{{- if !for.last }} and {{ end }}{{ end }}){{~ if !for.last }} or {{ end }} {{~ end ~}} ) {{~ end }}
|> group(columns: [""_field""
{{- if ctx.columns.has_keys -}}
    {{- for column in ctx.key_columns -}}
        {{- if column.name == ""_field""
            continue
        end -}}
        ,""{{- column.name -}}""
    {{- end -}}
{{- end -}} ])
|> keep(columns: [""_field"",""_time"",""_value""{{~ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? "",\"""" + ctx.status_column_name + ""\"""" : empty  ~}}{{ for column in ctx.columns }}
    {{- if column.name == ""_field"" || column.name == ""_time"" || column.name == ""_value""
        continue
    end -}}
,""{{ column.name }}""{{ end ~}} ])
|> sort(columns: [""_time""], desc: {{ ctx.sort_order == ""descending"" ? ""true"" : ""false"" }})
|> limit(n: {{ ctx.limit }}){{~ else ~}}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}";

        /// <summary>
        /// da-write as line protocol, one line per group, with a newline before every line after
        /// the first. A line starts with table_name, then ,name=value pairs for key items and
        /// tag-flagged fields, escaped with cfe/es; under fieldValue usage a status missing from
        /// the group is added as a tag set to 0. Other fields follow, the first after a space and
        /// the rest after commas, with integer types suffixed i. ctx.fmt escapes switch to
        /// f_cfe/f_es just before each field literal and stay switched. Timestamp items are skipped
        /// in both loops and written last from group.timestamp, as in m,k=1 v=5i followed by the
        /// epoch value.
        /// </summary>
        public const string Influx2XWriteTemplate = @"{{ if ctx.operation == ""da-write"" }}{{ cfe = ["","", ""="", "" ""] }}{{ es = [""\\,"", ""\\="", ""\\ ""] }}{{ f_cfe = [""\x22"", ""\x5C""] }}{{ f_es = [""\x5C\x22"", ""\x5C\x5C""] }}{{- for group in ctx.groups -}}

                {{- if for.index > 0 -}} {{- ""\x0A"" -}} {{- end -}}
                {{- ctx.table_name -}}
                
                {{- for item in group.items -}}
                    
                    {{- if item.column.is_timestamp -}} {{- continue -}} {{- end -}}
                    {{- if item.is_key || (item.is_field && (has_flag item.qualifier ""tag"")) -}}
                        , {{- (xutils.escape item.column.name cfe es) + ""="" + (xutils.escape item.value cfe es) -}}
                    {{- end -}}

                {{- end -}}
                {{- ctx.status_usage == ""fieldValue"" && !group.has_status ? "","" + ctx.status_column_name + ""=0"" : empty -}}
                
                {{- $notTheFirst = false -}}
                {{- for item in group.items -}}
                    
                    {{- if item.column.is_timestamp -}} {{- continue -}} {{- end -}}

                    {{- if item.is_field && !(has_flag item.qualifier ""tag"") -}}
                        {{- if $notTheFirst == true -}} , {{- else -}} {{- ""\x20"" -}} {{- end -}}
                        {{- $notTheFirst = true -}}
                        {{- (xutils.escape item.column.name cfe es)}}={{ ctx.fmt.chars_for_escaping = f_cfe; ctx.fmt.escape_seq = f_es; xprint.literal item }}
                        {{- item.data_type.is_integer_or_integer_array ? ""i"" : empty -}}
                    {{- end -}}

                {{- end -}}

                {{- group.has_timestamp ? (""\x20"" + (xutils.unix_epoch group.timestamp)) : empty -}}

            {{- end -}}{{ else }}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}";

        /// <summary>
        /// ha-read in Flux. The range is computed first, in whole seconds from unix_epoch. For the
        /// data stage, start is next_start_time's second and stop is next_end_time's second plus
        /// one, because Flux range stop is exclusive: next_end_time at second 1000 gives stop 1001.
        /// Left-bound and right-bound stages leave the range open on one side, starting at 0 or
        /// stopping at the fixed upper value. The captured time_filter_expr then applies the exact
        /// comparisons, choosing &gt;=/&gt; and &lt;=/&lt; as the PostgreSQL history template does.
        /// limit is emitted only when stage.limit is set, and after grouping it caps each series.
        /// </summary>
        public const string Influx2XReadHistoryTemplate = @"{{ if ctx.operation == ""ha-read"" }}{{ range_start = 0; range_end = 99999999999; }}{{ if ctx.stage.label == ""data"";if ctx.stage.start_time != null; range_start = (xutils.unix_epoch ctx.stage.next_start_time ""s""); end;if ctx.stage.end_time != null; range_end = (xutils.unix_epoch ctx.stage.next_end_time ""s"") + 1; end;else if ctx.stage.label == ""left-bound"";range_start = 0;range_end = (xutils.unix_epoch ctx.stage.start_time ""s"") + 1;if ctx.stage.is_forward;range_start = 0;range_end = (xutils.unix_epoch ctx.stage.start_time ""s"") + 1;else;range_start = (xutils.unix_epoch ctx.stage.end_time ""s"");range_end = 99999999999;end;else if ctx.stage.label == ""right-bound"";if ctx.stage.is_forward || ctx.stage.is_identical_time;range_start = (xutils.unix_epoch ctx.stage.end_time ""s"");range_end = 99999999999;else;range_start = 0;range_end = (xutils.unix_epoch ctx.stage.start_time ""s"") + 1;end;else; xutils.throw_not_supported ""Operation is not supported: operation = "" + ctx.operation + "", stage = "" + ctx.stage.label; end; }}{{ capture time_filter_expr }}|> filter(fn: (r) => {{ if ctx.stage.label == ""data"";if ctx.stage.start_time != null;ctx.stage.start_time == ctx.stage.left_bound_time ? ""r._time >= "" : ""r._time > "";xprint.literal ctx.stage.next_start_time;end;if ctx.stage.end_time != null;if ctx.stage.start_time != null; "" "" + ctx.fmt.and_operator + "" ""; end;ctx.stage.end_time == ctx.stage.left_bound_time ? ""r._time <= "" : ""r._time < "";xprint.literal ctx.stage.next_end_time;end;else if ctx.stage.label == ""left-bound"";(ctx.stage.is_forward) ? (""r._time < "" + xprint.literal ctx.stage.start_time) : (""r._time > "" + xprint.literal ctx.stage.end_time);else if ctx.stage.label == ""right-bound"";if !ctx.stage.is_identical_time;(ctx.stage.is_forward) ? (""r._time >= "" + xprint.literal ctx.stage.end_time) : (""r._time <= "" + xprint.literal ctx.stage.start_time);else; ""r._time > "" + xprint.literal ctx.stage.end_time; end;else; xutils.throw_not_supported ""Operation is not supported: operation = "" + ctx.operation + "", stage = "" + ctx.stage.label; end; }}){{ end }}{{ cfe = [""\x22"", ""\x5C"", ""${""] }}{{ es = [""\x5C\x22"", ""\x5C\x5C"", ""\x5C${""] }}{{ ctx.fmt.chars_for_escaping = cfe; ctx.fmt.escape_seq = es; }}from(bucket: ""{{ ctx.schema_name }}"")|> range(start: {{ range_start }}, stop: {{ range_end }})|> filter(fn: (r) => r._measurement == ""{{ ctx.table_name }}"") {{ if ctx.columns.has_keys ~}} |> filter(fn: (r) =>{{ for group in ctx.groups ~}} ({{ for item in group.keys }}r.{{ item.column.name }} == {{ xprint.literal item }}{{- if !for.last }} and {{ end }}{{ end }}){{~ if !for.last }} or {{ end }}{{~ end ~}} ){{~ end }}{{ time_filter_expr }}|> group(columns: [""_field""{{- if ctx.columns.has_keys -}}{{- for column in ctx.key_columns -}}{{- if column.name == ""_field""; continue; end; -}},""{{- column.name -}}""{{- end -}}{{- end -}} ])|> keep(columns: [""_field"",""_time"",""_value""{{~ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? "",\"""" + ctx.status_column_name + ""\"""" : empty  ~}}{{ for column in ctx.columns }}{{- if column.name == ""_field"" || column.name == ""_time"" || column.name == ""_value""; continue; end; -}},""{{ column.name }}""{{ end ~}} ])|> sort(columns: [""_time""], desc: {{ ctx.stage.sort_order == ""descending"" ? ""true"" : ""false"" }}){{ ctx.stage.limit != null ? ""|> limit(n: "" + ctx.stage.limit + "")"" : empty }}{{~ else ~}}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}";

        /// <summary>
        /// da-read over ODBC. Each group becomes its own subquery aliased sq plus its loop index,
        /// and the subqueries are joined with union all: two groups give select * from (...) as sq0
        /// union all select * from (...) as sq1. The limit is formatted through
        /// ctx.fmt.limit_format and placed after select or after order by, per
        /// ctx.fmt.limit_location. The schema prefix is omitted when schema_name is whitespace, a
        /// group without keys gets no where clause, and the timestamp column is added whenever
        /// ctx.columns lacks it.
        /// </summary>
        public const string OdbcReadTemplate = @"{{ if ctx.operation == ""da-read"" }}{{ for group in ctx.groups }}select * from (select{{ ctx.fmt.limit_location == ""afterSelect"" ? "" "" + xtext.format ctx.fmt.limit_format ctx.limit : empty }} {{ !ctx.columns.has_timestamp ? xprint.ident ctx.timestamp_column_name null "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? xprint.ident ctx.status_column_name null "","" : empty }}{{ for column in ctx.columns }}{{ xprint.ident column.name null }}{{ if !for.last }},{{ end }}{{ end }} from {{ string.whitespace ctx.schema_name ? empty : xprint.ident ctx.schema_name null "".""; xprint.ident ctx.table_name }}{{ for item in group.keys }}{{ if for.first }} where ({{ end }}{{ xprint.ident item.column.name }} = {{ xprint.param item }}{{ if !for.last }} and {{ else -}} ) {{- end }}{{ end }} order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.sort_order }}{{ ctx.fmt.limit_location == ""afterOrderBy"" ? "" "" + xtext.format ctx.fmt.limit_format ctx.limit : empty }}) as sq{{ for.index }}{{ if !for.last }} union all {{ end }}{{ end }}{{ else }}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}";

        /// <summary>
        /// da-write over ODBC as a single multi-row insert over ctx.columns. $nowUtc is read once,
        /// so every row that needs a generated timestamp gets the same now_utc parameter value.
        /// Each column's value is looked up by name in the group, and a group without that column
        /// writes a literal null, so groups with differing items still line up with the column
        /// list.
        /// </summary>
        public const string OdbcWriteTemplate = @"{{ if ctx.operation == ""da-write"" }}{{- $nowUtc = xutils.utc_now -}}insert into {{ string.whitespace ctx.schema_name ? empty : xprint.ident ctx.schema_name null "".""; xprint.ident ctx.table_name }} ({{ ctx.timestamp_usage == ""fieldValue"" && !ctx.columns.has_timestamp ? xprint.ident ctx.timestamp_column_name null "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? xprint.ident ctx.status_column_name null "","" : empty }}{{ for column in ctx.columns }}{{ xprint.ident column.name }}{{ if !for.last }},{{ end }}{{ end }}) values {{ for group in ctx.groups }}({{ ctx.timestamp_usage == ""fieldValue"" && !ctx.columns.has_timestamp ? (xprint.param { param_ident: ""now_utc"", param_value: $nowUtc, is_timestamp: true }) + "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? ""0,"" : empty }}{{ for column in ctx.columns }}{{ $item = group[column.name] }}{{ if $item != null; xprint.param $item; else; ""null""; end; }}{{- if !for.last }},{{ end }}{{ end }}){{- if !for.last }},{{ end }}{{ end }}{{ else }}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}";
        
        /// <summary>
        /// ha-read over ODBC, using OdbcReadTemplate's per-group union all layout with the stage
        /// conditions of the PostgreSQL history template; key conditions are appended with and.
        /// $soft_start and $soft_end reset per group and turn true when a data bound is inclusive.
        /// Under the oleAutomation timestamp option, each inclusive bound also matches values equal
        /// after scaling both sides by 3600*24*1000 and rounding. For example, scaled 1000.2 and
        /// 999.7 both round to 1000, their difference 0 is below 1, and the row matches.
        /// Non-identical right-bound stages add this clause whenever the flag is set.
        /// </summary>
        public const string OdbcReadHistoryTemplate = @"{{ if ctx.operation == ""ha-read"" }}{{ for group in ctx.groups }}{{ $soft_start = false; $soft_end = false }}select * from (select{{ ctx.stage.limit != null && ctx.fmt.limit_location == ""afterSelect"" ? "" "" + xtext.format ctx.fmt.limit_format ctx.stage.limit : empty }} {{ !ctx.columns.has_timestamp ? xprint.ident ctx.timestamp_column_name null "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? xprint.ident ctx.status_column_name null "","" : empty }}{{ for column in ctx.columns }}{{ xprint.ident column.name null }}{{ if !for.last }},{{ end }}{{ end }} from {{ string.whitespace ctx.schema_name ? empty : xprint.ident ctx.schema_name null "".""; xprint.ident ctx.table_name }} where ({{ if ctx.stage.label == ""data"";if ctx.stage.start_time != null;""("";xprint.ident ctx.timestamp_column_name;if ctx.stage.start_time == ctx.stage.left_bound_time;"" >= "";$soft_start = true;else;"" > "";end;xprint.param { param_ident: ""nextStartTime"", param_value: ctx.stage.next_start_time, is_timestamp: true };if $soft_start && has_flag ctx.timestamp_options ""oleAutomation"";"" or abs(round("";xprint.ident ctx.timestamp_column_name;"" * 3600 * 24 * 1000) - round("";xprint.param { param_ident: ""nextStartTime"", param_value: ctx.stage.next_start_time, is_timestamp: true };"" * 3600 * 24 * 1000)) < 1"";end;"")"";end;if ctx.stage.end_time != null;if ctx.stage.start_time != null; "" "" + ctx.fmt.and_operator + "" ""; end;""("";xprint.ident ctx.timestamp_column_name;if ctx.stage.end_time == ctx.stage.left_bound_time;"" <= "";$soft_end = true;else;"" < "";end;xprint.param { param_ident: ""nextEndTime"", param_value: ctx.stage.next_end_time, is_timestamp: true };if $soft_end && has_flag ctx.timestamp_options ""oleAutomation"";"" or abs(round("";xprint.ident ctx.timestamp_column_name;"" * 3600 * 24 * 1000) - round("";xprint.param { param_ident: ""nextEndTime"", param_value: ctx.stage.next_end_time, is_timestamp: true };"" * 3600 * 24 * 1000)) < 1"";end;"")"";end;else if ctx.stage.label == ""left-bound"";xprint.ident ctx.timestamp_column_name;(ctx.stage.is_forward) ? ("" < "" + xprint.param { param_ident: ""startTime"", param_value: ctx.stage.start_time, is_timestamp: true }) : ("" > "" + xprint.param { param_ident: ""endTime"", param_value: ctx.stage.end_time, is_timestamp: true });else if ctx.stage.label == ""right-bound"";""("";xprint.ident ctx.timestamp_column_name;if !ctx.stage.is_identical_time;if ctx.stage.is_forward;"" >= "" + xprint.param { param_ident: ""endTime"", param_value: ctx.stage.end_time, is_timestamp: true };if has_flag ctx.timestamp_options ""oleAutomation"";"" or abs(round("";xprint.ident ctx.timestamp_column_name;"" * 3600 * 24 * 1000) - round("";xprint.param { param_ident: ""endTime"", param_value: ctx.stage.end_time, is_timestamp: true };"" * 3600 * 24 * 1000)) < 1"";end;else;"" <= "" + xprint.param { param_ident: ""startTime"", param_value: ctx.stage.start_time, is_timestamp: true };if has_flag ctx.timestamp_options ""oleAutomation"";"" or abs(round("";xprint.ident ctx.timestamp_column_name;"" * 3600 * 24 * 1000) - round("";xprint.param { param_ident: ""startTime"", param_value: ctx.stage.start_time, is_timestamp: true };"" * 3600 * 24 * 1000)) < 1"";end;end;else; "" > "" + xprint.param { param_ident: ""endTime"", param_value: ctx.stage.end_time, is_timestamp: true }; end;"")"";else; xutils.throw_not_supported ""Operation is not supported: operation = "" + ctx.operation + "", stage = "" + ctx.stage.label; end; }}){{ for item in group.keys }}{{ if for.first }} and ({{ end }}{{ xprint.ident item.column.name }} = {{ xprint.param item }}{{ if !for.last }} and {{ else -}} ) {{- end }}{{ end }} order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.stage.sort_order }}{{ ctx.stage.limit != null && ctx.fmt.limit_location == ""afterOrderBy"" ? "" "" + xtext.format ctx.fmt.limit_format ctx.stage.limit : empty }}) as sq{{ for.index }}{{ if !for.last }} union all {{ end }}{{ end }}{{ else }}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}";

        public MonTimeStampedQueryService(IMonRuntimeDevice<IMonTimeStampedSqlPrototype> owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Entries are dropped when the saved connector differs from CyclePrototype, or, only if it
        /// does not, when the saved channel differs from the channel Owner.Gcs holds now.
        /// </summary>
        protected override void ShouldDropCacheCore
        (
            IMonAbstractConnectorChannelPrototype savedChannel,
            IMonTimeStampedSqlPrototype savedConnector,
            out bool dropTemplate, out bool dropEntries
        )
        {
            // The template text depends only on the connector type, so prototype edits never
            // request dropping it here.
            dropTemplate = false;

            dropEntries = savedConnector.ShouldDropEntry(this.CyclePrototype);

            // A connector difference already decides the result, so the channel lookup is skipped.
            if (!dropEntries)
            {
                IMonAbstractConnectorChannelPrototype currentChannel = Owner.Gcs.ChannelPrototype<IMonAbstractConnectorChannelPrototype>();
                dropEntries = savedChannel.ShouldDropEntry(currentChannel);
            }
        }

        /// <summary>
        /// Builds the dispatcher text. MonConnectorCapabilities.Find supplies the ShortName that
        /// prefixes each included sub-template; for example, a ShortName of abc makes an ha-read
        /// operation include 'abc-ha-read'. Other operations reach the not-supported branch.
        /// </summary>
        public static string CreateDefaultTemplate(MonConnectorType connectorType)
        {
            MonConnectorCapabilities desc = MonConnectorCapabilities.Find(connectorType);

            return "{{ if ctx.operation == \"da-read\";\r\n"
                + "include '" + desc.ShortName + "-da-read';\r\n"
                + "else if ctx.operation == \"da-write\";\r\n"
                + "include '" + desc.ShortName + "-da-write';\r\n"
                + "else if ctx.operation == \"ha-read\"\r\n"
                + "include '" + desc.ShortName + "-ha-read';\r\n"
                + "else; xutils.throw_not_supported \"Operation is not supported: \" + ctx.operation ctx; end; }}";
        }

        /// <summary>
        /// operation is unused because the dispatcher branches on ctx.operation itself, and the
        /// text is rebuilt from ConnectorType on every call.
        /// </summary>
        protected override string GetTemplateText(IMonTimeStampedSqlPrototype proto, string operation)
            => CreateDefaultTemplate(proto.ConnectorType);
    }
}
