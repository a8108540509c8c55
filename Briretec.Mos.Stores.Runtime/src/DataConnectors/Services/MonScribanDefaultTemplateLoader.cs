/*
 * Holds a fixed set of Scriban template texts in memory and serves them by name, so Scriban
 * includes and loads can resolve templates without touching files. The static constructor fills
 * the shared dictionary once, and after that `GetPath` and `Load`/`LoadAsync` only read it.
 * `GetPath` returns the name unchanged, so each requested template name is the exact dictionary
 * key that the load methods look up. Each template emits the query or write text for one store
 * kind and one operation. Each template also checks `ctx.operation` first and calls
 * `xutils.throw_not_supported` when the operation doesn't match its key.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Scriban.Parsing;
using Scriban.Runtime;
using Scriban;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Implements Scriban's `ITemplateLoader`, so a `TemplateContext` whose loader is set to
    /// `Instance` resolves include names against `DefaultTemplates`.
    /// </summary>
    public class MonScribanDefaultTemplateLoader : ITemplateLoader
    {
        /// <summary>
        /// Maps template keys such as "postgres-da-read" to raw Scriban source text. It is filled
        /// only in the static constructor, and the loaders only read it.
        /// </summary>
        public static readonly Dictionary<string, string> DefaultTemplates;
        /// <summary>
        /// Shared loader object, created in the static constructor after `DefaultTemplates` exists.
        /// </summary>
        public static MonScribanDefaultTemplateLoader Instance;

        /// <summary>
        /// Performs no path resolution. Scriban hands the returned value to `Load`, so the template
        /// name must already match a dictionary key exactly, case included.
        /// </summary>
        public string GetPath(TemplateContext context, SourceSpan callerSpan, string templateName)
        {
            return templateName;
        }

        /// <summary>
        /// Returns the stored template text for a key. For example, "odbc-da-read" yields its text,
        /// while "unknown-key" throws `ArgumentException` with the message "Unable to load template
        /// 'unknown-key'". A null path throws from `Dictionary.TryGetValue` instead.
        /// </summary>
        public string Load(TemplateContext context, SourceSpan callerSpan, string templatePath)
        {
            if (DefaultTemplates.TryGetValue(templatePath, out var result))
            {
                return result;
            }

            // An unknown name fails loudly here rather than returning null, so a typo in an
            // include surfaces as an error during rendering.
            throw new ArgumentException($@"Unable to load template '{templatePath}'");
        }

        /// <summary>
        /// Async counterpart of `Load` with the same lookup and the same exception. The text is
        /// already in memory, so it returns a completed `ValueTask` without any awaiting.
        /// </summary>
        public ValueTask<string> LoadAsync(TemplateContext context, SourceSpan callerSpan,
            string templatePath)
        {
            if (DefaultTemplates.TryGetValue(templatePath, out var result))
            {
                return new ValueTask<string>(result);
            }

            // The exception is thrown synchronously from the method call, not stored in the
            // returned `ValueTask`.
            throw new ArgumentException($@"Unable to load template '{templatePath}'");
        }

        /// <summary>
        /// Runs once before the first use of any static member. Because of that, every template is
        /// registered before `Load` can be reached through `Instance`. `Dictionary.Add` throws on a
        /// repeated key, so each key added below must be unique, or the type initialization fails.
        /// </summary>
        static MonScribanDefaultTemplateLoader()
        {
            DefaultTemplates = new Dictionary<string, string>();
            // Created after the dictionary is assigned, so `Instance` never observes a null
            // `DefaultTemplates`.
            Instance = new MonScribanDefaultTemplateLoader();

            // The select list adds the timestamp and status columns only when they are used as
            // field values and are missing from `ctx.columns`. With key columns, each group's key
            // items form one row of a `values` list named `tsds_table_keys`. A lateral join then
            // takes up to `ctx.limit` rows per key tuple. For example, groups (a=1) and (a=2) with
            // limit 10 yield at most 20 rows, which are reordered by timestamp. Without keys, the
            // template does a single ordered select with the limit. `$notTheFirst` places commas
            // only between key items, because non-key items are skipped.
            DefaultTemplates.Add("postgres-da-read", @"{{ if ctx.operation == ""da-read"" }}select {{ ctx.timestamp_usage == ""fieldValue"" && !ctx.columns.has_timestamp ? xprint.ident ctx.timestamp_column_name ""tsds_table_res."" "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? xprint.ident ctx.status_column_name ""tsds_table_res."" "","" : empty }}{{ for column in ctx.columns }}{{ xprint.ident column.name ""tsds_table_res."" }}{{ if !for.last }},{{ end }}{{ end }}{{ if ctx.columns.has_keys }} from (values {{ for group in ctx.groups }}({{ $notTheFirst = false }}{{ for item in group.items }}{{ if !item.is_key }}{{ continue }}{{ end }}{{ if $notTheFirst == true ~}} , {{~ end }}{{ $notTheFirst = true }}{{ xprint.param item }}{{ end }}){{ if !for.last }},{{ end }}{{ end -}} ) as tsds_table_keys({{ for column in ctx.key_columns }}{{ xprint.ident column.name }}{{ if !for.last }},{{ end }}{{ end }}) join lateral (select * from {{xprint.ident ctx.schema_name }}.{{xprint.ident ctx.table_name }} tsds_table_raw where {{ for column in ctx.key_columns -}} tsds_table_raw.{{ xprint.ident column.name }} = tsds_table_keys.{{ xprint.ident column.name }}{{ if !for.last }} and {{ end }}{{ end }} order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.sort_order }} limit {{ctx.limit}}) tsds_table_res on true order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.sort_order }}{{ else }} from {{xprint.ident ctx.schema_name }}.{{xprint.ident ctx.table_name }} tsds_table_res order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.sort_order }} limit {{ctx.limit}}{{ end }}{{ else }}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}");

            // When `ctx.groups.is_aligned` is true, the template builds one multi-row insert. Its
            // column list holds only key or field columns, and every group contributes a value
            // tuple. Otherwise each group becomes its own insert statement ending in ';', with
            // columns taken from that group's items. A missing timestamp column receives `now()`
            // and a missing status column receives 0. In the aligned case this depends on
            // `ctx.columns`, and in the per-group case on `group.has_timestamp` and
            // `group.has_status`.
            DefaultTemplates.Add("postgres-da-write",
                @"{{ if ctx.operation == ""da-write"" }}{{ if ctx.groups.is_aligned }}insert into {{xprint.ident ctx.schema_name }}.{{xprint.ident ctx.table_name }} ({{ ctx.timestamp_usage == ""fieldValue"" && !ctx.columns.has_timestamp ? xprint.ident ctx.timestamp_column_name null "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? xprint.ident ctx.status_column_name null "","" : empty }}{{ $notTheFirst = false }}{{ for column in ctx.columns }}{{ if !column.is_key && !column.is_field }}{{ continue }}{{ end }}{{ if $notTheFirst == true ~}} , {{~ end }}{{ $notTheFirst = true }}{{ xprint.ident column.name }}{{ end }}) values {{ for group in ctx.groups }}({{ ctx.timestamp_usage == ""fieldValue"" && !ctx.columns.has_timestamp ? ""now(),"" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? ""0,"" : empty }}{{ for item in group.items }}{{ xprint.param item }}{{- if !for.last }},{{ end }}{{ end }}){{- if !for.last }},{{ end }}{{ end }}{{ else }}{{ for group in ctx.groups }}insert into {{xprint.ident ctx.schema_name }}.{{xprint.ident ctx.table_name }} ({{ ctx.timestamp_usage == ""fieldValue"" && !group.has_timestamp ? xprint.ident ctx.timestamp_column_name null "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !group.has_status ? xprint.ident ctx.status_column_name null "","" : empty }}{{ $notTheFirst = false }}{{ for item in group.items }}{{ if !item.is_key && !item.is_field }}{{ continue }}{{ end }}{{ if $notTheFirst == true ~}} , {{~ end }}{{ $notTheFirst = true }}{{ xprint.ident item.column.name }}{{ end }}) values ({{ ctx.timestamp_usage == ""fieldValue"" && !group.has_timestamp ? ""now(),"" : empty }}{{ ctx.status_usage == ""fieldValue"" && !group.has_status ? ""0,"" : empty }}{{ for item in group.items }}{{ xprint.param item }}{{- if !for.last }},{{ end }}{{ end }});{{- end }}{{ end }}{{ else }}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}");

            // First captures `where_expr` from `ctx.stage.label`. For "data", the start bound uses
            // >= only when `start_time` equals `left_bound_time` (otherwise >), and the end bound
            // uses <= or < by the same test. The two bounds are joined by `ctx.fmt.and_operator`.
            // For "left-bound", a forward stage uses ts < startTime and a backward stage uses ts >
            // endTime. For "right-bound", the template uses ts >= endTime or ts <= startTime, or
            // ts > endTime when the times are identical. Any other label throws. The timestamp
            // column is always selected when absent, and the limit is added only when
            // `stage.limit` is non-null.
            DefaultTemplates.Add("postgres-ha-read",
                @"{{ if ctx.operation == ""ha-read"" }}{{ capture where_expr }}{{ if ctx.stage.label == ""data"";if ctx.stage.start_time != null;xprint.ident ctx.timestamp_column_name;ctx.stage.start_time == ctx.stage.left_bound_time ? "" >= "" : "" > "";xprint.param { param_ident: ""nextStartTime"", param_value: ctx.stage.next_start_time, is_timestamp: true };end;if ctx.stage.end_time != null;if ctx.stage.start_time != null; "" "" + ctx.fmt.and_operator + "" ""; end;xprint.ident ctx.timestamp_column_name;ctx.stage.end_time == ctx.stage.left_bound_time ? "" <= "" : "" < "";xprint.param { param_ident: ""nextEndTime"", param_value: ctx.stage.next_end_time, is_timestamp: true };end;else if ctx.stage.label == ""left-bound"";xprint.ident ctx.timestamp_column_name;(ctx.stage.is_forward) ? ("" < "" + xprint.param { param_ident: ""startTime"", param_value: ctx.stage.start_time, is_timestamp: true }) : ("" > "" + xprint.param { param_ident: ""endTime"", param_value: ctx.stage.end_time, is_timestamp: true });else if ctx.stage.label == ""right-bound"";xprint.ident ctx.timestamp_column_name;if !ctx.stage.is_identical_time;(ctx.stage.is_forward) ? ("" >= "" + xprint.param { param_ident: ""endTime"", param_value: ctx.stage.end_time, is_timestamp: true }) : ("" <= "" + xprint.param { param_ident: ""startTime"", param_value: ctx.stage.start_time, is_timestamp: true });else; "" > "" + xprint.param { param_ident: ""endTime"", param_value: ctx.stage.end_time, is_timestamp: true }; end;else; xutils.throw_not_supported ""Operation is not supported: operation = "" + ctx.operation + "", stage = "" + ctx.stage.label; end; }}{{ end }}select {{ !ctx.columns.has_timestamp ? xprint.ident ctx.timestamp_column_name ""tsds_table_res."" "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? xprint.ident ctx.status_column_name ""tsds_table_res."" "","" : empty }}{{ for column in ctx.columns }}{{ xprint.ident column.name ""tsds_table_res."" }}{{ if !for.last }},{{ end }}{{ end }}{{ if ctx.columns.has_keys }} from (values {{ for group in ctx.groups }}({{ for item in group.keys }}{{ xprint.param item }}{{ if !for.last }},{{ end }}{{ end }}){{ if !for.last }},{{ end }}{{ end -}} ) as tsds_table_keys({{ for column in ctx.key_columns }}{{ xprint.ident column.name }}{{ if !for.last }},{{ end }}{{ end }}) join lateral (select * from {{xprint.ident ctx.schema_name}}.{{ xprint.ident ctx.table_name }} tsds_table_raw where ({{ for column in ctx.key_columns -}} tsds_table_raw.{{ xprint.ident column.name }} = tsds_table_keys.{{ xprint.ident column.name }}{{ if !for.last }} and {{ end }}{{ end }}) and ({{ where_expr }}) order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.stage.sort_order }}{{ ctx.stage.limit != null ? "" limit "" + ctx.stage.limit : empty }}) tsds_table_res on true order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.stage.sort_order }}{{ else }} from {{xprint.ident ctx.schema_name }}.{{xprint.ident ctx.table_name }} tsds_table_res where {{ where_expr }} order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.stage.sort_order }}{{ ctx.stage.limit != null ? "" limit "" + ctx.stage.limit : empty }}{{ end }}{{ else }}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}");

            // The escape lists are stored in `ctx.fmt` before any `xprint.literal` call, so key
            // values printed later use them. The range runs from 0 to a fixed large stop, so only
            // the measurement, key and sort/limit steps narrow the rows. Key groups become an OR
            // of AND-ed equalities. Grouping is by `_field` plus each key column except `_field`,
            // which avoids listing it twice. The sort is descending only when `sort_order` is
            // exactly "descending".
            DefaultTemplates.Add("influx2x-da-read", @"{{ if ctx.operation == ""da-read"" }}{{ cfe = [""\x22"", ""\x5C"", ""${""] }}{{ es = [""\x5C\x22"", ""\x5C\x5C"", ""\x5C${""] }}{{ ctx.fmt.chars_for_escaping = cfe; ctx.fmt.escape_seq = es; }}from(bucket: ""{{ ctx.schema_name }}"")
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
|> limit(n: {{ ctx.limit }}){{~ else ~}}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}");

            // Emits one line per group, separated by a newline. Each line has the table name, then
            // comma-prefixed tags (keys and fields flagged "tag"), escaped with `cfe`/`es`, and a
            // status tag set to 0 when the group lacks one. Next come non-tag fields, the first
            // preceded by a space and the rest by commas. Last comes the group timestamp as an
            // epoch value if present. Items of the timestamp column are skipped in both loops.
            // `ctx.fmt` escaping is switched to the field lists just before each field literal.
            // Integer fields get an "i" suffix, giving for example `m,host=a v=<literal>i
            // <epoch>`.
            DefaultTemplates.Add("influx2x-da-write",
                @"{{ if ctx.operation == ""da-write"" }}{{ cfe = ["","", ""="", "" ""] }}{{ es = [""\\,"", ""\\="", ""\\ ""] }}{{ f_cfe = [""\x22"", ""\x5C""] }}{{ f_es = [""\x5C\x22"", ""\x5C\x5C""] }}{{- for group in ctx.groups -}}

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

            {{- end -}}{{ else }}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}");

            // Computes a coarse `range` window in whole seconds, then captures an exact `r._time`
            // filter that mirrors the postgres "ha-read" comparisons. Each end bound gets +1
            // because range stop is exclusive. For example, `next_end_time` at epoch second 500
            // gives stop 501, so rows inside second 500 still reach the finer filter. "left-bound"
            // scans from 0 up to start+1 when forward, and from end to the fixed maximum when
            // backward. "right-bound" scans from end to the maximum when forward or identical, and
            // otherwise from 0 to start+1.
            DefaultTemplates.Add("influx2x-ha-read",
                @"{{ if ctx.operation == ""ha-read"" }}{{ range_start = 0; range_end = 99999999999; }}{{ if ctx.stage.label == ""data"";if ctx.stage.start_time != null; range_start = (xutils.unix_epoch ctx.stage.next_start_time ""s""); end;if ctx.stage.end_time != null; range_end = (xutils.unix_epoch ctx.stage.next_end_time ""s"") + 1; end;else if ctx.stage.label == ""left-bound"";range_start = 0;range_end = (xutils.unix_epoch ctx.stage.start_time ""s"") + 1;if ctx.stage.is_forward;range_start = 0;range_end = (xutils.unix_epoch ctx.stage.start_time ""s"") + 1;else;range_start = (xutils.unix_epoch ctx.stage.end_time ""s"");range_end = 99999999999;end;else if ctx.stage.label == ""right-bound"";if ctx.stage.is_forward || ctx.stage.is_identical_time;range_start = (xutils.unix_epoch ctx.stage.end_time ""s"");range_end = 99999999999;else;range_start = 0;range_end = (xutils.unix_epoch ctx.stage.start_time ""s"") + 1;end;else; xutils.throw_not_supported ""Operation is not supported: operation = "" + ctx.operation + "", stage = "" + ctx.stage.label; end; }}{{ capture time_filter_expr }}|> filter(fn: (r) => {{ if ctx.stage.label == ""data"";if ctx.stage.start_time != null;ctx.stage.start_time == ctx.stage.left_bound_time ? ""r._time >= "" : ""r._time > "";xprint.literal ctx.stage.next_start_time;end;if ctx.stage.end_time != null;if ctx.stage.start_time != null; "" "" + ctx.fmt.and_operator + "" ""; end;ctx.stage.end_time == ctx.stage.left_bound_time ? ""r._time <= "" : ""r._time < "";xprint.literal ctx.stage.next_end_time;end;else if ctx.stage.label == ""left-bound"";(ctx.stage.is_forward) ? (""r._time < "" + xprint.literal ctx.stage.start_time) : (""r._time > "" + xprint.literal ctx.stage.end_time);else if ctx.stage.label == ""right-bound"";if !ctx.stage.is_identical_time;(ctx.stage.is_forward) ? (""r._time >= "" + xprint.literal ctx.stage.end_time) : (""r._time <= "" + xprint.literal ctx.stage.start_time);else; ""r._time > "" + xprint.literal ctx.stage.end_time; end;else; xutils.throw_not_supported ""Operation is not supported: operation = "" + ctx.operation + "", stage = "" + ctx.stage.label; end; }}){{ end }}{{ cfe = [""\x22"", ""\x5C"", ""${""] }}{{ es = [""\x5C\x22"", ""\x5C\x5C"", ""\x5C${""] }}{{ ctx.fmt.chars_for_escaping = cfe; ctx.fmt.escape_seq = es; }}from(bucket: ""{{ ctx.schema_name }}"")|> range(start: {{ range_start }}, stop: {{ range_end }})|> filter(fn: (r) => r._measurement == ""{{ ctx.table_name }}"") {{ if ctx.columns.has_keys ~}} |> filter(fn: (r) =>{{ for group in ctx.groups ~}} ({{ for item in group.keys }}r.{{ item.column.name }} == {{ xprint.literal item }}{{- if !for.last }} and {{ end }}{{ end }}){{~ if !for.last }} or {{ end }}{{~ end ~}} ){{~ end }}{{ time_filter_expr }}|> group(columns: [""_field""{{- if ctx.columns.has_keys -}}{{- for column in ctx.key_columns -}}{{- if column.name == ""_field""; continue; end; -}},""{{- column.name -}}""{{- end -}}{{- end -}} ])|> keep(columns: [""_field"",""_time"",""_value""{{~ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? "",\"""" + ctx.status_column_name + ""\"""" : empty  ~}}{{ for column in ctx.columns }}{{- if column.name == ""_field"" || column.name == ""_time"" || column.name == ""_value""; continue; end; -}},""{{ column.name }}""{{ end ~}} ])|> sort(columns: [""_time""], desc: {{ ctx.stage.sort_order == ""descending"" ? ""true"" : ""false"" }}){{ ctx.stage.limit != null ? ""|> limit(n: "" + ctx.stage.limit + "")"" : empty }}{{~ else ~}}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}");

            // Builds one subquery per group, filtered by that group's key equalities and aliased
            // `sq0`, `sq1` and so on. The subqueries are joined with `union all`, so the limit
            // applies per group rather than to the whole result. The limit text comes from
            // `xtext.format` with `ctx.fmt.limit_format`, placed after `select` or after `order
            // by` according to `ctx.fmt.limit_location`. A whitespace-only schema name drops the
            // schema prefix. A group without keys gets no `where` clause.
            DefaultTemplates.Add("odbc-da-read",
                @"{{ if ctx.operation == ""da-read"" }}{{ for group in ctx.groups }}select * from (select{{ ctx.fmt.limit_location == ""afterSelect"" ? "" "" + xtext.format ctx.fmt.limit_format ctx.limit : empty }} {{ !ctx.columns.has_timestamp ? xprint.ident ctx.timestamp_column_name null "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? xprint.ident ctx.status_column_name null "","" : empty }}{{ for column in ctx.columns }}{{ xprint.ident column.name null }}{{ if !for.last }},{{ end }}{{ end }} from {{ string.whitespace ctx.schema_name ? empty : xprint.ident ctx.schema_name null "".""; xprint.ident ctx.table_name }}{{ for item in group.keys }}{{ if for.first }} where ({{ end }}{{ xprint.ident item.column.name }} = {{ xprint.param item }}{{ if !for.last }} and {{ else -}} ) {{- end }}{{ end }} order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.sort_order }}{{ ctx.fmt.limit_location == ""afterOrderBy"" ? "" "" + xtext.format ctx.fmt.limit_format ctx.limit : empty }}) as sq{{ for.index }}{{ if !for.last }} union all {{ end }}{{ end }}{{ else }}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}");

            // `$nowUtc` is taken once before the loop, so every row in the insert shares the same
            // timestamp parameter. Values are looked up per column with `group[column.name]`, and
            // a column missing from a group is written as a literal null. This keeps every tuple
            // aligned with the single column list.
            DefaultTemplates.Add("odbc-da-write",
                @"{{ if ctx.operation == ""da-write"" }}{{- $nowUtc = xutils.utc_now -}}insert into {{ string.whitespace ctx.schema_name ? empty : xprint.ident ctx.schema_name null "".""; xprint.ident ctx.table_name }} ({{ ctx.timestamp_usage == ""fieldValue"" && !ctx.columns.has_timestamp ? xprint.ident ctx.timestamp_column_name null "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? xprint.ident ctx.status_column_name null "","" : empty }}{{ for column in ctx.columns }}{{ xprint.ident column.name }}{{ if !for.last }},{{ end }}{{ end }}) values {{ for group in ctx.groups }}({{ ctx.timestamp_usage == ""fieldValue"" && !ctx.columns.has_timestamp ? (xprint.param { param_ident: ""now_utc"", param_value: $nowUtc, is_timestamp: true }) + "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? ""0,"" : empty }}{{ for column in ctx.columns }}{{ $item = group[column.name] }}{{ if $item != null; xprint.param $item; else; ""null""; end; }}{{- if !for.last }},{{ end }}{{ end }}){{- if !for.last }},{{ end }}{{ end }}{{ else }}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}");

            // Follows the same per-group `union all` shape as "odbc-da-read", but the time
            // condition depends on the stage, as in the postgres "ha-read" template. Key
            // equalities are appended after the time condition with "and". When
            // `timestamp_options` has "oleAutomation", every inclusive bound also accepts rows
            // whose fractional-day value, scaled by 3600*24*1000 to milliseconds and rounded, is
            // within 1 of the parameter. This lets equal times match despite floating-point
            // differences. `$soft_start` and `$soft_end` are reset for each group, and the limit
            // is added only when `stage.limit` is non-null.
            DefaultTemplates.Add("odbc-ha-read",
                @"{{ if ctx.operation == ""ha-read"" }}{{ for group in ctx.groups }}{{ $soft_start = false; $soft_end = false }}select * from (select{{ ctx.stage.limit != null && ctx.fmt.limit_location == ""afterSelect"" ? "" "" + xtext.format ctx.fmt.limit_format ctx.stage.limit : empty }} {{ !ctx.columns.has_timestamp ? xprint.ident ctx.timestamp_column_name null "","" : empty }}{{ ctx.status_usage == ""fieldValue"" && !ctx.columns.has_status ? xprint.ident ctx.status_column_name null "","" : empty }}{{ for column in ctx.columns }}{{ xprint.ident column.name null }}{{ if !for.last }},{{ end }}{{ end }} from {{ string.whitespace ctx.schema_name ? empty : xprint.ident ctx.schema_name null "".""; xprint.ident ctx.table_name }} where ({{ if ctx.stage.label == ""data"";if ctx.stage.start_time != null;""("";xprint.ident ctx.timestamp_column_name;if ctx.stage.start_time == ctx.stage.left_bound_time;"" >= "";$soft_start = true;else;"" > "";end;xprint.param { param_ident: ""nextStartTime"", param_value: ctx.stage.next_start_time, is_timestamp: true };if $soft_start && has_flag ctx.timestamp_options ""oleAutomation"";"" or abs(round("";xprint.ident ctx.timestamp_column_name;"" * 3600 * 24 * 1000) - round("";xprint.param { param_ident: ""nextStartTime"", param_value: ctx.stage.next_start_time, is_timestamp: true };"" * 3600 * 24 * 1000)) < 1"";end;"")"";end;if ctx.stage.end_time != null;if ctx.stage.start_time != null; "" "" + ctx.fmt.and_operator + "" ""; end;""("";xprint.ident ctx.timestamp_column_name;if ctx.stage.end_time == ctx.stage.left_bound_time;"" <= "";$soft_end = true;else;"" < "";end;xprint.param { param_ident: ""nextEndTime"", param_value: ctx.stage.next_end_time, is_timestamp: true };if $soft_end && has_flag ctx.timestamp_options ""oleAutomation"";"" or abs(round("";xprint.ident ctx.timestamp_column_name;"" * 3600 * 24 * 1000) - round("";xprint.param { param_ident: ""nextEndTime"", param_value: ctx.stage.next_end_time, is_timestamp: true };"" * 3600 * 24 * 1000)) < 1"";end;"")"";end;else if ctx.stage.label == ""left-bound"";xprint.ident ctx.timestamp_column_name;(ctx.stage.is_forward) ? ("" < "" + xprint.param { param_ident: ""startTime"", param_value: ctx.stage.start_time, is_timestamp: true }) : ("" > "" + xprint.param { param_ident: ""endTime"", param_value: ctx.stage.end_time, is_timestamp: true });else if ctx.stage.label == ""right-bound"";""("";xprint.ident ctx.timestamp_column_name;if !ctx.stage.is_identical_time;if ctx.stage.is_forward;"" >= "" + xprint.param { param_ident: ""endTime"", param_value: ctx.stage.end_time, is_timestamp: true };if has_flag ctx.timestamp_options ""oleAutomation"";"" or abs(round("";xprint.ident ctx.timestamp_column_name;"" * 3600 * 24 * 1000) - round("";xprint.param { param_ident: ""endTime"", param_value: ctx.stage.end_time, is_timestamp: true };"" * 3600 * 24 * 1000)) < 1"";end;else;"" <= "" + xprint.param { param_ident: ""startTime"", param_value: ctx.stage.start_time, is_timestamp: true };if has_flag ctx.timestamp_options ""oleAutomation"";"" or abs(round("";xprint.ident ctx.timestamp_column_name;"" * 3600 * 24 * 1000) - round("";xprint.param { param_ident: ""startTime"", param_value: ctx.stage.start_time, is_timestamp: true };"" * 3600 * 24 * 1000)) < 1"";end;end;else; "" > "" + xprint.param { param_ident: ""endTime"", param_value: ctx.stage.end_time, is_timestamp: true }; end;"")"";else; xutils.throw_not_supported ""Operation is not supported: operation = "" + ctx.operation + "", stage = "" + ctx.stage.label; end; }}){{ for item in group.keys }}{{ if for.first }} and ({{ end }}{{ xprint.ident item.column.name }} = {{ xprint.param item }}{{ if !for.last }} and {{ else -}} ) {{- end }}{{ end }} order by {{ xprint.ident ctx.timestamp_column_name }} {{ xprint.so ctx.stage.sort_order }}{{ ctx.stage.limit != null && ctx.fmt.limit_location == ""afterOrderBy"" ? "" "" + xtext.format ctx.fmt.limit_format ctx.stage.limit : empty }}) as sq{{ for.index }}{{ if !for.last }} union all {{ end }}{{ end }}{{ else }}{{ xutils.throw_not_supported ""Operation is not supported: "" + ctx.operation }}{{ end }}");
        }
    }
}
