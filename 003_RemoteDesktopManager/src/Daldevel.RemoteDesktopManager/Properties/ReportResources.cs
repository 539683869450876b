namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// The style sheets and Handlebars templates of the HTML reports.
    /// </summary>
    public static class ReportResources
    {
        public static string ExportHtmlStyle => @"body { font-family: sans-serif; font-size: 13px; color: #202020; background: #ffffff; margin: 16px; }
.title-section { display: flex; align-items: center; margin-bottom: 16px; }
.title-icon svg { width: 32px; height: 32px; margin-right: 12px; }
.title-text h1 { font-size: 20px; margin: 0; }
.title-text h2 { font-size: 13px; font-weight: normal; color: #707070; margin: 0; }
table { border-collapse: collapse; width: 100%; }
th { text-align: left; background: #f0f0f0; }
th, td { border-bottom: 1px solid #e0e0e0; padding: 4px 8px; vertical-align: top; }
td.image svg, td.image img { width: 16px; height: 16px; }
tr.group td { font-weight: bold; background: #fafafa; }
.no-data { color: #707070; }";

        public static string ExportHtmlStyleBlack => @"body { font-family: sans-serif; font-size: 13px; color: #e0e0e0; background: #1e1e1e; margin: 16px; }
.title-section { display: flex; align-items: center; margin-bottom: 16px; }
.title-icon svg { width: 32px; height: 32px; margin-right: 12px; fill: #e0e0e0; }
.title-text h1 { font-size: 20px; margin: 0; }
.title-text h2 { font-size: 13px; font-weight: normal; color: #a0a0a0; margin: 0; }
table { border-collapse: collapse; width: 100%; }
th { text-align: left; background: #2d2d2d; }
th, td { border-bottom: 1px solid #3c3c3c; padding: 4px 8px; vertical-align: top; }
td.image svg, td.image img { width: 16px; height: 16px; }
tr.group td { font-weight: bold; background: #252525; }
.no-data { color: #a0a0a0; }";

        public static string SQLPermissionReport => @"<!DOCTYPE html>
<html>
<head>
<meta charset=""UTF-8"">
<title>{{title}}</title>
{{> cssText}}
</head>
<body>
<div class=""title-section"">
  <div class=""title-icon"">{{> image}}</div>
  <div class=""title-text""><h1>{{title}}</h1><h2>{{menu}}</h2></div>
</div>
<div class=""item-content Header{{app}}"">
{{#if hasRole}}
  <h3>{{{roleIcon}}}</h3>
  <table>
    <tr>{{#each roleHeaders}}<th>{{this}}</th>{{/each}}</tr>
    {{#each roleRows}}<tr>{{#each this}}<td>{{this}}</td>{{/each}}</tr>
    {{/each}}
  </table>
{{/if}}
{{#if grantRow}}
  <h3>{{{grantIcon}}}</h3>
  <table>
    <tr>{{#each grantHeaders}}<th>{{this}}</th>{{/each}}</tr>
    {{#each grantRow}}<tr>{{#each this}}<td>{{this}}</td>{{/each}}</tr>
    {{/each}}
  </table>
{{else}}
  <p class=""no-data"">{{noData}}</p>
{{/if}}
</div>
</body>
</html>";

        public static string UserActivityReport => @"<!DOCTYPE html>
<html>
<head>
<meta charset=""UTF-8"">
<title>{{title}}</title>
{{> cssText}}
</head>
<body>
<div class=""title-section"">
  <div class=""title-icon"">{{> image}}</div>
  <div class=""title-text""><h1>{{title}}</h1><h2>{{menu}}</h2></div>
</div>
<div class=""item-content Header{{app}}"">
{{#if rows}}
  <table>
    <tr>{{#each headers}}<th>{{this}}</th>{{/each}}</tr>
    {{#each rows}}<tr>{{#each this}}<td>{{this}}</td>{{/each}}</tr>
    {{/each}}
  </table>
{{else}}
  <p class=""no-data"">{{noData}}</p>
{{/if}}
</div>
</body>
</html>";

        public static string VPNEntryUsageReport => @"<!DOCTYPE html>
<html>
<head>
<meta charset=""UTF-8"">
<title>{{Title}}</title>
{{> cssText}}
</head>
<body>
<div class=""title-section"">
  <div class=""title-icon"">{{> image}}</div>
  <div class=""title-text""><h1>{{Title}}</h1><h2>{{UIResourceReport}}</h2></div>
</div>
<div class=""item-content Header{{SvgIcon}}"">
{{#if Body}}
  <table>
    <tr>{{#each HeadingsTitles}}<th>{{this}}</th>{{/each}}</tr>
    {{#each Body}}
    <tr class=""group""><td colspan=""2"">{{this.[0]}}</td></tr>
    {{#each this.[1]}}<tr><td class=""image"">{{#lookupContext this.[0]}}{{/lookupContext}}</td><td>{{this.[1]}}</td></tr>
    {{/each}}
    {{/each}}
  </table>
{{else}}
  <p class=""no-data"">{{NoDataToDisplay}}</p>
{{/if}}
</div>
</body>
</html>";
    }
}
