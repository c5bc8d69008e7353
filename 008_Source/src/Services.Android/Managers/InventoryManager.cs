/*
 * Renders a collected system inventory as one self-contained HTML report. GetSystemInformationHtml
 * is the entry point. It first builds a style block with section icons embedded as base64 PNG data
 * URIs. It then appends one section for each non-null part of the InventorySystemInformation and
 * wraps the head and body into a full document. Most sections are filled by reflecting over each
 * record's public properties: GetProperty turns a property name into a resource label, and
 * GetPropertyValue applies any InventoryAttribute rules to the value, with blank rows dropped. The
 * class keeps no state, but the operating-system section mutates the passed object's memory fields
 * while it renders them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Stateless helpers that only append to the StringBuilder they are given, so each report is
    /// built independently of any other.
    /// </summary>
    public static class InventoryManager
    {
        public enum InventoryCardType
        {
            sppci_ethernet = 0,
            spdisplays_gpu = 1,
        }

        /// <summary>
        /// Chooses how AddGenericGrid wraps records: SingleTable puts every record of a section in
        /// one shared table, while TablePerRecord opens and closes a separate table around each
        /// record.
        /// </summary>
        private enum GridLayout
        {
            SingleTable = 0,
            TablePerRecord = 1,
        }

        /// <summary>
        /// Returns a CSS rule that gives the selector in htmlStyleName a 24x24 icon as an inline
        /// data URI, or an empty string when resizing yields no image. The doubled braces escape
        /// literal CSS braces in the format string. For example, "h1.SectionDrive" gives
        /// "&lt;style&gt; h1.SectionDrive {page-break-inside: avoid; background-image:
        /// url('data:image/png;base64,...'); ...}&lt;/style&gt;".
        /// </summary>
        public static string GetDefaultHtmlStyle(Core.Graphics.IImage largeImage, string htmlStyleName)
        {
            var translation = "<style> {0} {{page-break-inside: avoid; background-image: url('data:image/png;base64,{1}'); background-repeat: no-repeat; background-position: 0px 0px; line-height: 35px;}}</style>";
            var image = ImageUtilsService.ResizeImage(largeImage, 24, 24);
            return image != null ? string.Format(translation, htmlStyleName, ImageUtilsService.ImageToBase64(image, Core.Graphics.ImageFormat.Png)) : string.Empty;
        }

        /// <summary>
        /// Returns an empty string for a null input; otherwise returns a complete HTML document.
        /// Styles and body are collected in separate builders because the icon styles must land in
        /// the head, which is written only after the body is complete.
        /// </summary>
        public static string GetSystemInformationHtml(InventorySystemInformation remoteSystemInformation, string title)
        {
            if (remoteSystemInformation == null)
            {
                return string.Empty;
            }

            var rawHTML = new StringBuilder();
            var bodyHtml = new StringBuilder();
            var stylesHtml = new StringBuilder();

            // One rule is added per section selector; several selectors reuse the same icon
            // resource, and a resize failure just contributes an empty line.
            stylesHtml.AppendLine(string.Empty);
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.SectionHardwareLarge), "h1.SectionHardware"));
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.SectionNetworkLarge), "h1.SectionNetwork"));
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.SectionDriveLarge), "h1.SectionDrive"));
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.SectionUserLarge), "h1.SectionUser"));
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.SectionSerialLarge), "h1.SectionMac"));
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.SectionSerialLarge), "h1.SectionSerial"));
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.RibbonPrinterLarge), "h1.SectionInches"));
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.SectionProcessorLarge), "h1.SectionOS"));
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.RibbonKeyboardRedirectLarge), "h1.SectionProcessors"));
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.SectionVideoLarge), "h1.SectionMotherboara"));
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.SectionSoundLarge), "h1.SectionProduct"));
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.SectionMemoryLarge), "h1.SectionServicePack"));
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.SectionSerialLarge), "h1.SectionVideo"));
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.SectionDesktopSizeLarge), "h1.SectionMemoryBlock"));
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.RibbonShareLarge), "h1.SectionMultimedia"));
            stylesHtml.AppendLine(GetDefaultHtmlStyle(Core.Graphics.Image.ImageNamed(Resources.SectionStartUpLarge), "h1.SectionCD"));

            bodyHtml.AppendLine("<style><!--");
            bodyHtml.AppendLine(".header span.HeaderTitle {font-size:24px;text-align:right; padding-top:5px; padding-right:23px; display:block; float: right;}");
            bodyHtml.AppendLine("<table class='Grid'>");
            // The title is HTML-encoded, and the timestamp is the local time in the current
            // culture's short date/time pattern ("g").
            bodyHtml.AppendLine(string.Format("--></style><p class='header'><span class='HeaderTitle'>{0}</span><span class='HeaderTime'>{1}</span></p>", WebUtility.HtmlEncode(title), DateTime.Now.ToString("g")));
            bodyHtml.AppendLine("</section>");

            // The system, hardware, device and generic hardware grids are emitted only when at
            // least one of these members is non-null. Inside the block, each grid call still skips
            // its own null or empty array, so a section with no records produces no markup.
            if (remoteSystemInformation.OperatingSystem != null ||
                remoteSystemInformation.Processors != null ||
                remoteSystemInformation.Memory != null ||
                remoteSystemInformation.CDRoms != null ||
                remoteSystemInformation.SoundDevice != null ||
                remoteSystemInformation.Videos != null ||
                remoteSystemInformation.Monitors != null)
            {
                AddGridGenericCategories(remoteSystemInformation, bodyHtml);
                AddGenericGrid(remoteSystemInformation.Processors, bodyHtml, UIResources.gbProcessor, "ComputerName", "Preformatted", "SectionOS");
                AddGenericGrid(remoteSystemInformation.Memory, bodyHtml, UIResources.gbMemory, "ComputerName", "PreformattedCondensed", "SectionMemoryBlock");
                AddGenericGrid(remoteSystemInformation.CDRoms, bodyHtml, UIResources.gbCDRom, "ComputerName", "Preformatted", "SectionCD", GridLayout.TablePerRecord);
                AddGenericGrid(remoteSystemInformation.SoundDevice, bodyHtml, UIResources.gbSound, "ComputerName", "PreformattedCondensed", "SectionMultimedia");
                AddGenericGrid(remoteSystemInformation.Videos, bodyHtml, UIResources.gbVideo, "ComputerName", "Preformatted", "SectionVideo");
                AddGenericGrid(remoteSystemInformation.Monitors, bodyHtml, UIResources.gbMonitors, "ComputerName", "Preformatted", "SectionDesktopSize");
                AddGridDevicesCategories(remoteSystemInformation, bodyHtml);
            }

            // Each remaining section is guarded by its own null check; AddGenericGrid would also
            // return early on a null or empty array.
            if (remoteSystemInformation.LogicalDrives != null)
            {
                AddGenericGrid(remoteSystemInformation.LogicalDrives, bodyHtml, UIResources.gbLogicalDrives, "ComputerName", "Preformatted", "SectionDrive", GridLayout.TablePerRecord);
            }

            if (remoteSystemInformation.NetworkAdapters != null)
            {
                AddGenericGrid(remoteSystemInformation.NetworkAdapters, bodyHtml, UIResources.gbNetworkAdapters, "Name", "Preformatted", "SectionNetwork", GridLayout.TablePerRecord);
            }

            if (remoteSystemInformation.Shares != null)
            {
                AddGenericGrid(remoteSystemInformation.Shares, bodyHtml, UIResources.lblShares, "ComputerName", "Preformatted", "SectionSerial", GridLayout.TablePerRecord);
            }

            if (remoteSystemInformation.Printers != null)
            {
                AddGridPrintersCategories(remoteSystemInformation, bodyHtml);
            }

            if (remoteSystemInformation.LocalAccounts != null)
            {
                AddGenericGrid(remoteSystemInformation.LocalAccounts, bodyHtml, UIResources.gbLocalAccounts, "ComputerName", "PreformattedCondensed", "SectionUser", GridLayout.TablePerRecord);
            }

            if (remoteSystemInformation.Products != null)
            {
                AddGridProductCategories(remoteSystemInformation, bodyHtml);
            }

            if (remoteSystemInformation.QuickFixEngineerings != null)
            {
                AddGridQuickFixEngineerings(remoteSystemInformation, bodyHtml);
            }

            bodyHtml.AppendLine("</section>");

            rawHTML.AppendLine(@"<!DOCTYPE html SYSTEM ""about:legacy-compat""><html>");
            rawHTML.AppendLine("<head>");
            rawHTML.AppendLine("<meta http-equiv='Content-Type' content='text/html; charset=UTF-8'>");
            // The Content-Security-Policy allows only inline styles and data: images, which is
            // what the embedded icon rules and the inline style blocks need; scripts and external
            // resources are blocked.
            rawHTML.AppendLine("<meta http-equiv='Content-Security-Policy' content=\"default-src 'none'; style-src 'unsafe-inline'; img-src data:;\">");
            rawHTML.AppendFormat("<title>{0}</title>", WebUtility.HtmlEncode(title));
            rawHTML.AppendLine();
            rawHTML.AppendLine("<style>");
            // The base stylesheet is read from an embedded manifest resource and placed before the
            // icon rules, so the icon rules come later in the same style block.
            rawHTML.Append(ManifestManager.GetText("DaldevelBase.css"));
            rawHTML.Append(stylesHtml);
            rawHTML.AppendLine("</style>");
            rawHTML.AppendLine();
            rawHTML.AppendLine("</head>");
            rawHTML.Append(bodyHtml);
            rawHTML.AppendLine("</body></html>");
            return rawHTML.ToString();
        }

        /// <summary>
        /// Appends one two-cell row to an accumulating string of nested table rows and returns it.
        /// An empty or null value leaves the input unchanged, so absent fields produce no row. Only
        /// the value is HTML-encoded; the label is inserted as given. For example, "" plus
        /// ("Status", "OK") becomes one row with those two cells.
        /// </summary>
        private static string AppendCondensedProductProperty(string htmlTableCondensed, string propertyName, string propertyValue)
        {
            if (string.IsNullOrEmpty(propertyValue))
            {
                return htmlTableCondensed;
            }

            if (string.IsNullOrEmpty(htmlTableCondensed))
            {
                htmlTableCondensed = string.Empty;
            }

            htmlTableCondensed += string.Format("<tr><td class='PreformattedCondensedProduct'>{0}</td><td class='PreformattedCondensedProduct'>{1}</td></tr>", propertyName, WebUtility.HtmlEncode(propertyValue));
            return htmlTableCondensed;
        }

        /// <summary>
        /// Lists the BIOS object's properties under a BIOS category row. A property is shown only
        /// when both its label and its formatted value are non-blank. Unlike the other object
        /// sections, no property is excluded by name here.
        /// </summary>
        private static void AddGridHardwareCategories(InventorySystemInformation thisSystemInformation, StringBuilder html)
        {
            if (thisSystemInformation.Bios == null)
            {
                return;
            }

            html.AppendLine(string.Format(@"<tr><td class='Category' colspan='3'>{0}</td></tr>", UIResources.gbBios));
            foreach (var biosProperty in thisSystemInformation.Bios.GetType().GetProperties())
            {
                var gridProperty = GetProperty(biosProperty);
                var propertyValue = GetPropertyValue(biosProperty, thisSystemInformation.Bios);
                if (!string.IsNullOrWhiteSpace(gridProperty) && !string.IsNullOrWhiteSpace(propertyValue))
                {
                    html.Append(AppendTableLine(biosProperty.Name, gridProperty, propertyValue));
                }
            }
        }

        /// <summary>
        /// Emits nothing for a null or empty list. Otherwise it writes one category row followed by
        /// the properties of every motherboard, skipping ComputerName and blank values.
        /// </summary>
        private static void AddGridMotherboardCategories(InventorySystemInformation remoteSystemInformation, StringBuilder html)
        {
            if (remoteSystemInformation.Motherboards == null || !remoteSystemInformation.Motherboards.Any())
            {
                return;
            }

            html.AppendLine(string.Format(@"<tr><td class='Category' colspan='3'>{0}</td></tr>", UIResources.gbMotherboard));

            foreach (var currentMotherboard in remoteSystemInformation.Motherboards)
            {
                foreach (var property in currentMotherboard.GetType().GetProperties())
                {
                    string propertyName = GetProperty(property);
                    string propertyValue = GetPropertyValue(property, currentMotherboard);
                    if (property.Name != "ComputerName" && !string.IsNullOrWhiteSpace(propertyValue))
                    {
                        html.Append(AppendTableLine(property.Name, propertyName, propertyValue));
                    }
                }
            }
        }

        /// <summary>
        /// Renders the operating-system properties under their own category row, skipping
        /// ComputerName and blank values.
        /// </summary>
        private static void AddGridOperatingSystemCategories(InventorySystemInformation remoteSystemInformation, StringBuilder html)
        {
            if (remoteSystemInformation.OperatingSystem == null)
            {
                return;
            }

            // These five fields are multiplied by 1000 on the shared object before reflection
            // reads them, so GetPropertyValue formats the scaled numbers. For example, 2048 is
            // rendered as the value for 2048000.
            remoteSystemInformation.OperatingSystem.FreePhysicalMemory *= 1000;
            remoteSystemInformation.OperatingSystem.FreeVirtualMemory *= 1000;
            remoteSystemInformation.OperatingSystem.SizeStoredInPagingFiles *= 1000;
            remoteSystemInformation.OperatingSystem.TotalVirtualMemorySize *= 1000;
            remoteSystemInformation.OperatingSystem.TotalVisibleMemorySize *= 1000;

            html.AppendLine(string.Format(@"<tr><td class='Category' colspan='3'>{0}</td></tr>", UIResources.gbOS));

            foreach (var osProperty in remoteSystemInformation.OperatingSystem.GetType().GetProperties())
            {
                string propertyName = GetProperty(osProperty);
                string propertyValue = GetPropertyValue(osProperty, remoteSystemInformation.OperatingSystem);
                if (osProperty.Name != "ComputerName" && !string.IsNullOrWhiteSpace(propertyValue))
                {
                    html.Append(AppendTableLine(osProperty.Name, propertyName, propertyValue));
                }
            }

            // Dividing by 1000 restores the caller's object after rendering. Restoration happens
            // only if the loop above completes.
            remoteSystemInformation.OperatingSystem.FreePhysicalMemory /= 1000;
            remoteSystemInformation.OperatingSystem.FreeVirtualMemory /= 1000;
            remoteSystemInformation.OperatingSystem.SizeStoredInPagingFiles /= 1000;
            remoteSystemInformation.OperatingSystem.TotalVirtualMemorySize /= 1000;
            remoteSystemInformation.OperatingSystem.TotalVisibleMemorySize /= 1000;
        }

        /// <summary>
        /// Writes system properties and the time-zone description as rows, with no category row of
        /// its own. It relies on AddGridGenericCategories having already opened the enclosing
        /// table.
        /// </summary>
        private static void AddGridSystemCategories(InventorySystemInformation sysInfo, StringBuilder html)
        {
            if (sysInfo.System == null)
            {
                return;
            }

            foreach (var systemProperty in sysInfo.System.GetType().GetProperties())
            {
                var systemPropertyKey = GetProperty(systemProperty);
                var systemPropertyValue = GetPropertyValue(systemProperty, sysInfo.System);
                if (!string.IsNullOrWhiteSpace(systemPropertyKey) && !string.IsNullOrWhiteSpace(systemPropertyValue))
                {
                    html.Append(AppendTableLine(systemProperty.Name, systemPropertyKey, systemPropertyValue));
                }
            }

            // The time zone is listed only when it has a non-blank description. Its row id and its
            // label are both the time-zone resource string.
            if (sysInfo.TimeZone != null)
            {
                if (!string.IsNullOrWhiteSpace(sysInfo.TimeZone.Description))
                {
                    var htmlStyle = UIResources.lblTimeZone;
                    var value = sysInfo.TimeZone.Description;
                    if (!string.IsNullOrWhiteSpace(htmlStyle) && !string.IsNullOrWhiteSpace(value))
                    {
                        html.Append(AppendTableLine(UIResources.lblTimeZone, htmlStyle, value));
                    }
                }
            }
        }

        /// <summary>
        /// Writes a titled section for an array of records. Each record is headed by the value of
        /// the property named in documentationPropertyName, and that property is left out of the
        /// record's rows. Precondition: every record's type must have a property with that name,
        /// and its value must be non-null, because the heading reads
        /// GetProperty(...).GetValue(...).ToString() directly.
        /// </summary>
        private static void AddGenericGrid(object[] thisSystemInformation, StringBuilder html, string sectionName, string documentationPropertyName, string htmlStyleTables, string htmlStyleName, GridLayout gridLayout = GridLayout.SingleTable)
        {
            if (thisSystemInformation == null || !thisSystemInformation.Any())
            {
                return;
            }

            // The section carries two classes: the table style (for example Preformatted) and the
            // icon selector class defined in the head styles.
            html.AppendFormat(string.Format("<section class='{0} {1}'>", htmlStyleTables, htmlStyleName));
            html.AppendLine(string.Format(@"<table class='GridProperties'><tr><td class='CategoryHeader' colspan=""2"">{0}</td></tr></table>", sectionName));

            // In SingleTable layout one table encloses all records; in TablePerRecord layout the
            // table is opened and closed inside the loop instead.
            if (gridLayout != GridLayout.TablePerRecord)
            {
                html.AppendLine("<table class='Grid'>");
            }

            foreach (var currentRecord in thisSystemInformation)
            {
                var key = currentRecord.GetType().GetProperty(documentationPropertyName).GetValue(currentRecord).ToString();

                if (gridLayout == GridLayout.TablePerRecord)
                {
                    html.AppendLine("<table class='HeaderRow' style='white-space: nowrap'>");
                }

                // The record key is HTML-encoded and used as the record's category heading row.
                html.AppendLine(string.Format(@"<tr><td class='Category' colspan='3'>{0}</td></tr>", WebUtility.HtmlEncode(key)));

                foreach (var disk in currentRecord.GetType().GetProperties())
                {
                    if (disk.Name == documentationPropertyName)
                    {
                        continue;
                    }

                    // The raw value is checked before formatting. GetPropertyValue calls ToString
                    // on the value for attributed properties, so a null value must be filtered out
                    // here first.
                    if (!string.IsNullOrWhiteSpace(GetPropertyValueString(disk, currentRecord)))
                    {
                        var propertyName = GetProperty(disk);
                        var propertyValue = GetPropertyValue(disk, currentRecord);
                        // A hidden property makes GetPropertyValue return null, so this check also
                        // drops properties marked Hide.
                        if (!string.IsNullOrWhiteSpace(propertyName) && !string.IsNullOrWhiteSpace(propertyValue))
                        {
                            html.Append(AppendTableLine(disk.Name, propertyName, propertyValue));
                        }
                    }
                }

                if (gridLayout == GridLayout.TablePerRecord)
                {
                    html.AppendLine("</table>");
                }
            }

            if (gridLayout != GridLayout.TablePerRecord)
            {
                html.AppendLine("</table>");
            }

            html.AppendLine("</section>");
            html.AppendLine("</section>");
        }

        /// <summary>
        /// Builds a single table cell. The value is HTML-encoded once, and the optional parts are
        /// spliced in through placeholders {2} to {6}. The memory-detail flag repeats the value
        /// inside a div and adds a class. The CPU-detail flag adds a class and a non-breaking
        /// space. A non-empty condensedTable is wrapped in a nested table and is not encoded again,
        /// because AppendCondensedProductProperty already encoded its values.
        /// </summary>
        private static string AppendTable(string htmlStyle, string value, string condensedTable = null, bool virtualMachineMemoryDetail = false, bool virtualMachineCpuDetail = false)
        {
            value = WebUtility.HtmlEncode(value);
            string translation = "<td class='{0}{3}{4}'>{1}{2}{5}{6}</td>";
            object[] args =
            {
                htmlStyle,
                value,
                virtualMachineMemoryDetail ? string.Format("<div class='VirtualMachineMemoryDetail'>{0}</div>", value) : string.Empty,
                virtualMachineMemoryDetail ? " VirtualMachineMemoryDetail" : string.Empty,
                virtualMachineCpuDetail ? " VirtualMachineCpuDetail" : string.Empty,
                virtualMachineCpuDetail ? "&nbsp;" : string.Empty,
                !string.IsNullOrEmpty(condensedTable) ? string.Format("<table style='border-collapse:separate;'>{0}</table>", condensedTable) : string.Empty,
            };
            return string.Format(translation, args);
        }

        /// <summary>
        /// Builds one two-cell row: a label cell whose id is propertyKey, then the encoded value
        /// cell. The detail flags behave as in AppendTable. For example, ("Name", "Name",
        /// "A&amp;B") yields a value cell containing "A&amp;amp;B".
        /// </summary>
        private static string AppendTableLine(string propertyKey, string name, string value, bool virtualMachineMemoryDetail = false, bool virtualMachineCpuDetail = false)
        {
            value = WebUtility.HtmlEncode(value);
            string translation = "<tr><td class='Field' id='{0}'>{1}</td><td class='Field{4}{5}'>{2}{3}{6}</td></tr>";
            object[] args =
            {
                propertyKey,
                name,
                value,
                virtualMachineMemoryDetail ? string.Format("<div class='VirtualMachineMemoryDetail'>{0}</div>", value) : string.Empty,
                virtualMachineMemoryDetail ? " VirtualMachineMemoryDetail" : string.Empty,
                virtualMachineCpuDetail ? " VirtualMachineCpuDetail" : string.Empty,
                virtualMachineCpuDetail ? "&nbsp;" : string.Empty,
            };
            return string.Format(translation, args);
        }

        /// <summary>
        /// Builds a cell with a link whose encoded value is the href and whose name is the link
        /// text.
        /// </summary>
        private static string AppendTableDetailLink(string htmlStyle, string name, string value)
        {
            return string.Format(@"<td class='{0}'><a href=""{2}"">{1}</a></td>", htmlStyle, name, WebUtility.HtmlEncode(value));
        }

        /// <summary>
        /// Looks up a display label in UIResources under "lbl" plus the property name, or
        /// "lblMachine" plus the name when useTranslation is set. For example, property Version
        /// looks up "lblVersion". A missing or blank resource falls back to the property name
        /// itself, so the result is blank only if the name is.
        /// </summary>
        private static string GetProperty(PropertyInfo property, bool useTranslation = false)
        {
            var resourceManager = UIResources.ResourceManager;
            var propertyName = useTranslation ? "lblMachine" + property.Name : "lbl" + property.Name;
            var translatedName = resourceManager.GetString(propertyName);
            if (!string.IsNullOrWhiteSpace(translatedName))
            {
                return translatedName;
            }

            return property.Name;
        }

        /// <summary>
        /// Returns the entry stored under resourceName, or an empty string when the key is absent.
        /// The ContainsKey guard matters because TryGetValue would overwrite result with null on a
        /// miss.
        /// </summary>
        private static object GetTranslatedValueFromList(string resourceName, Dictionary<string, object> resources)
        {
            object result = string.Empty;
            if(resources.ContainsKey(resourceName))
                resources.TryGetValue(resourceName, out result);

            return result;
        }

        /// <summary>
        /// Writes keyboards, pointing devices and other devices in one table, each under its own
        /// category row. A category row is written whenever its list is non-null, even if the list
        /// is empty.
        /// </summary>
        private static void AddGridDevicesCategories(InventorySystemInformation remoteSystemInformation, StringBuilder html)
        {
            if (remoteSystemInformation.Devices == null)
            {
                return;
            }

            html.AppendFormat("<section class='SectionSerial'>");
            html.AppendLine(string.Format(@"<table class='GridProperties'><tr><td class='CategoryHeader' colspan=""2"">{0}</td></tr></table>", UIResources.lblDevice));
            html.AppendLine("<table class='Grid'>");

            // Keyboard and pointing-device rows skip ComputerName and any property whose label or
            // value is blank.
            if (remoteSystemInformation.Devices.Keyboards != null)
            {
                html.AppendLine(string.Format(@"<tr><td class='Category' colspan='3'>{0}</td></tr>", UIResources.gbKeyboard));
                foreach (var device in remoteSystemInformation.Devices.Keyboards)
                {
                    foreach (var property in device.GetType().GetProperties())
                    {
                        string propertyName = GetProperty(property);
                        string propertyValue = GetPropertyValue(property, device);
                        if (property.Name != "ComputerName" && !string.IsNullOrWhiteSpace(propertyName) && !string.IsNullOrWhiteSpace(propertyValue))
                        {
                            html.Append(AppendTableLine(property.Name, propertyName, propertyValue));
                        }
                    }
                }
            }

            if (remoteSystemInformation.Devices.PointingDevices != null)
            {
                html.AppendLine(string.Format(@"<tr><td class='Category' colspan='3'>{0}</td></tr>", UIResources.gbPointingDevice));
                foreach (var device in remoteSystemInformation.Devices.PointingDevices)
                {
                    foreach (var property in device.GetType().GetProperties())
                    {
                        string propertyName = GetProperty(property);
                        string propertyValue = GetPropertyValue(property, device);
                        if (property.Name != "ComputerName" && !string.IsNullOrWhiteSpace(propertyName) && !string.IsNullOrWhiteSpace(propertyValue))
                        {
                            html.Append(AppendTableLine(property.Name, propertyName, propertyValue));
                        }
                    }
                }
            }

            // Other devices are written without any filtering, so every public property produces a
            // row, including ComputerName and empty values.
            if (remoteSystemInformation.Devices.SimpleDevice != null)
            {
                html.AppendLine(string.Format(@"<tr><td class='Category' colspan='3'>{0}</td></tr>", UIResources.gbOther));
                foreach (var device in remoteSystemInformation.Devices.SimpleDevice)
                {
                    foreach (var property in device.GetType().GetProperties())
                    {
                        string propertyName = GetProperty(property);
                        string propertyValue = GetPropertyValue(property, device);
                        html.Append(AppendTableLine(property.Name, propertyName, propertyValue));
                    }
                }
            }

            html.AppendLine("</table>");
            html.AppendLine("</section>");
            html.AppendLine("</section>");
        }

        /// <summary>
        /// Writes the installed-updates table: a header row, then one row per update with its ID,
        /// description, install date and detail link.
        /// </summary>
        private static void AddGridQuickFixEngineerings(InventorySystemInformation remoteSystemInformation, StringBuilder html)
        {
            if (remoteSystemInformation.QuickFixEngineerings == null)
            {
                return;
            }

            html.AppendFormat("<section class='SectionServicePack'>");
            // The resource text is not otherwise encoded, so its ampersands are escaped here to
            // keep the header valid HTML.
            html.AppendLine(string.Format(@"<table class='GridProperties'><tr><td class='CategoryHeader' colspan=""2"">{0}</td></tr></table>", UIResources.lblShowWindowsHotFixes.Replace("&", "&amp;")));
            html.AppendLine("<table class='Grid'>");
            html.AppendLine("<tr valign='top'>");
            html.AppendLine(
                string.Format(@"<tr><td class='Header'>{0}</td><td class='Header'>{1}</td><td class='Header'>{2}</td><td class='Header'>{3}</td></tr>", UIResources.lblWindowsHotfixs, UIResources.lblDescription, UIResources.lblInstallDate, UIResources.lblDetails));
            html.AppendLine("<tr valign='top'>");

            foreach (var quickFixRecord in remoteSystemInformation.QuickFixEngineerings)
            {
                string installedOn = string.Empty;
                // The date prefers the typed InstallDate and falls back to the raw InstalledOn
                // text. DateTime.MinValue marks an unset date, and with neither source present the
                // cell stays empty.
                if (quickFixRecord.InstallDate != DateTime.MinValue)
                {
                    installedOn = FormatManager.FormatDate(quickFixRecord.InstallDate, false);
                }
                else if (!string.IsNullOrEmpty(quickFixRecord.InstalledOn))
                {
                    installedOn = quickFixRecord.InstalledOn;
                }

                // Optional fields are collected into nested rows that are shown inside the update
                // ID cell. Empty fields are left out, and when all four are empty no nested table
                // is written.
                var htmlTableCondensed = string.Empty;
                htmlTableCondensed = AppendCondensedProductProperty(htmlTableCondensed, UIResources.lblFixComments, quickFixRecord.FixComments);
                htmlTableCondensed = AppendCondensedProductProperty(htmlTableCondensed, UIResources.lblFixStatus, quickFixRecord.FixStatus);
                htmlTableCondensed = AppendCondensedProductProperty(htmlTableCondensed, UIResources.lblName, quickFixRecord.Name);
                htmlTableCondensed = AppendCondensedProductProperty(htmlTableCondensed, UIResources.lblServicePackInEffect, quickFixRecord.ServicePackInEffect);

                html.AppendLine("<tr valign='top'>");
                html.Append(AppendTable("Row LinkFirst", quickFixRecord.HotFixID, htmlTableCondensed));
                html.Append(AppendTable("Name", quickFixRecord.Description, null));
                html.Append(AppendTable("Row", installedOn, null));
                // The detail link uses the record's Caption as its href.
                html.Append(AppendTableDetailLink("Row", UIResources.lblWMIHelperGetRemoteSystemInformationHtmlDetails, quickFixRecord.Caption));
                html.AppendLine("</tr>");
            }
        }

        /// <summary>
        /// Writes each printer as its own table headed by its encoded Name, listing non-empty
        /// properties other than ComputerName. An empty or null list produces nothing.
        /// </summary>
        private static void AddGridPrintersCategories(InventorySystemInformation remoteSystemInformation, StringBuilder html)
        {
            if (remoteSystemInformation.Printers == null || !remoteSystemInformation.Printers.Any())
            {
                return;
            }

            html.AppendFormat("<section class='SectionInches'>");
            html.AppendLine(string.Format(@"<table class='GridProperties'><tr><td class='CategoryHeader' colspan=""2"">{0}</td></tr></table>", UIResources.gbPrinters));

            foreach (var printer in remoteSystemInformation.Printers)
            {
                html.AppendLine("<table class='HeaderRow' style='white-space: nowrap'>");
                html.AppendLine(string.Format(@"<tr><td class='Category' colspan='3'>{0}</td></tr>", WebUtility.HtmlEncode(printer.Name)));
                foreach (var property in printer.GetType().GetProperties())
                {
                    if (property.Name != "ComputerName")
                    {
                        // The raw value is tested before GetPropertyValue runs, so null values
                        // never reach that method's ToString calls.
                        if (!string.IsNullOrWhiteSpace(GetPropertyValueString(property, printer)))
                        {
                            string propertyName = GetProperty(property);
                            string propertyValue = GetPropertyValue(property, printer);
                            if (!string.IsNullOrWhiteSpace(propertyName) && !string.IsNullOrWhiteSpace(propertyValue))
                            {
                                html.Append(AppendTableLine(property.Name, propertyName, propertyValue));
                            }
                        }
                    }
                }
            }

            html.AppendLine("</table>");
            html.AppendLine("</section>");
            html.AppendLine("</section>");
        }

        /// <summary>
        /// Writes the installed-products table with vendor, name, version and install date columns.
        /// The extra product fields appear as a nested table inside the name cell.
        /// </summary>
        private static void AddGridProductCategories(InventorySystemInformation remoteSystemInformation, StringBuilder html)
        {
            if (remoteSystemInformation.Products == null || !remoteSystemInformation.Products.Any())
            {
                return;
            }

            html.AppendFormat("<section class='SectionProduct'>");
            html.AppendLine("<table class='Grid'>");
            // As with the updates header, ampersands in the resource text are escaped by hand.
            html.AppendLine(string.Format(@"<table class='GridProperties'><tr><td class='CategoryHeader' colspan=""2"">{0}</td></tr></table>", UIResources.lblShowProducts.Replace("&", "&amp;")));
            html.AppendLine("<tr valign='top'>");
            html.AppendLine(
                string.Format(@"<tr><td class='Header'>{0}</td><td class='Header'>{1}</td><td class='Header'>{2}</td><td class='Header'>{3}</td></tr>", UIResources.lblVendor, UIResources.lblName, UIResources.lblVersion, UIResources.lblInstallDate));
            html.AppendLine("<tr valign='top'>");

            foreach (var product in remoteSystemInformation.Products)
            {
                string htmlTableCondensed = string.Empty;
                // Each call adds a nested row only when the product has that field, so the nested
                // table lists just the fields that are present.
                htmlTableCondensed = AppendCondensedProductProperty(htmlTableCondensed, UIResources.lblHelpLink, product.HelpLink);
                htmlTableCondensed = AppendCondensedProductProperty(htmlTableCondensed, UIResources.lblHelpTelephone, product.HelpTelephone);
                htmlTableCondensed = AppendCondensedProductProperty(htmlTableCondensed, UIResources.lblInstallLocation, product.InstallLocation);
                htmlTableCondensed = AppendCondensedProductProperty(htmlTableCondensed, UIResources.lblLocalPackage, product.LocalPackage);
                htmlTableCondensed = AppendCondensedProductProperty(htmlTableCondensed, UIResources.lblRegistrationCompany, product.RegCompany);
                htmlTableCondensed = AppendCondensedProductProperty(htmlTableCondensed, UIResources.lblRegistrationOwner, product.RegOwner);
                htmlTableCondensed = AppendCondensedProductProperty(htmlTableCondensed, UIResources.lblSKUNumber, product.SKUNumber);
                htmlTableCondensed = AppendCondensedProductProperty(htmlTableCondensed, UIResources.lblInformationAbout, product.URLInfoAbout);
                htmlTableCondensed = AppendCondensedProductProperty(htmlTableCondensed, UIResources.lblUpdateInformation, product.URLUpdateInfo);

                html.Append(AppendTable("Row", product.Vendor, null));
                html.Append(AppendTable("ComputerName", product.Name, htmlTableCondensed));
                html.Append(AppendTable("Row", product.Version, null));
                // The date cell is appended only for a set install date (not DateTime.MinValue),
                // so a product without one has three cells in its row.
                if (product.InstallDate != DateTime.MinValue)
                {
                    html.Append(AppendTable("Row", FormatManager.FormatDate(product.InstallDate, false), null));
                }

                html.AppendLine("</tr>");
            }

            html.AppendLine("</table>");
            html.AppendLine("</section>");
            html.AppendLine("</section>");
        }

        /// <summary>
        /// Opens one section and table that the system, BIOS, operating-system and motherboard
        /// writers all share, in that order. Each writer returns early when its data is null,
        /// leaving just the header and an empty table when all are null.
        /// </summary>
        private static void AddGridGenericCategories(InventorySystemInformation remoteSystemInformation, StringBuilder html)
        {
            html.AppendFormat("<section class='SectionOS'>");
            html.AppendLine(string.Format(@"<table class='GridProperties'><tr><td class='CategoryHeader' colspan=""2"">{0}</td></tr></table>", UIResources.lblShowSystemInformation));
            html.AppendLine("<table class='Grid'>");

            AddGridSystemCategories(remoteSystemInformation, html);
            AddGridHardwareCategories(remoteSystemInformation, html);
            AddGridOperatingSystemCategories(remoteSystemInformation, html);
            AddGridMotherboardCategories(remoteSystemInformation, html);

            html.AppendLine("</table>");
            html.AppendLine("</section>");
            html.AppendLine("</section>");
        }

        /// <summary>
        /// Formats a property value for display. The InventoryAttribute on the property is checked
        /// in a fixed order: a null property gives an empty string; no attribute gives the plain
        /// string form; Hide gives null; then a suffix, an enum type and the FileSize format are
        /// tried in turn. Only the first matching rule applies, so a property with both a suffix
        /// and an enum type is shown with its suffix.
        /// </summary>
        private static string GetPropertyValue(PropertyInfo property, object currentObject)
        {
            if (property == null)
            {
                return string.Empty;
            }

            var inventoryAttribute = property.GetCustomAttribute<InventoryAttribute>();
            if (inventoryAttribute == null)
            {
                return GetPropertyValueString(property, currentObject);
            }

            // Null rather than empty is returned, but callers treat both as blank and drop the
            // row.
            if (inventoryAttribute.Hide)
            {
                return null;
            }

            // The suffix is concatenated to the raw value. For example, a value of 75 with suffix
            // "%" becomes "75%".
            if (!string.IsNullOrWhiteSpace(inventoryAttribute.Sufix))
            {
                return property.GetValue(currentObject) + inventoryAttribute.Sufix;
            }

            // An int value is used directly. Other values are parsed from their string form, so
            // "2" becomes 2, and text that does not parse is returned unchanged.
            if (inventoryAttribute.EnumType != null)
            {
                var intValue = property.GetValue(currentObject) as int?;
                if (intValue == null)
                {
                    int parsedInt;
                    if (int.TryParse(property.GetValue(currentObject).ToString(), out parsedInt))
                    {
                        intValue = parsedInt;
                    }
                    else
                    {
                        return property.GetValue(currentObject).ToString();
                    }
                }

                // Enum.GetName returns null for a number with no named member, so such a value
                // ends up blank and its row is dropped.
                return Enum.GetName(inventoryAttribute.EnumType, intValue.Value);
            }

            var inventoryAttributeFormat = inventoryAttribute.Format;

            // The value is converted to long before being passed to the file-size formatter, and
            // any leading spaces in the result are removed.
            if (inventoryAttributeFormat == InventoryAttributeFormat.FileSize)
            {
                return FileUtils.GetDisplayFileSize((long)Convert.ChangeType(property.GetValue(currentObject), typeof(long))).TrimStart(' ');
            }

            return property.GetValue(currentObject).ToString();
        }

        /// <summary>
        /// Returns the value's string form, or an empty string for null. Callers use it both as the
        /// fallback formatting and as a cheap null or empty pre-check.
        /// </summary>
        private static string GetPropertyValueString(PropertyInfo property, object currentObject)
        {
            var value = property.GetValue(currentObject);

            if (value == null)
            {
                return string.Empty;
            }

            return value.ToString();
        }
    }
}
