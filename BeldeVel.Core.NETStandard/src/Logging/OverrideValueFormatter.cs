/*
 * Formats NLog message-template values so that normal captures of strings and chars are written
 * bare, without the quotes NLog would add, while every other value or capture type goes to the
 * wrapped formatter unchanged.
 */
using System;
using System.Diagnostics;
using System.Text;
using NLog;
using NLog.MessageTemplates;

namespace BeldeVel.Core.NETStandard.Logging
{

    [DebuggerStepThrough]
    internal class OverrideValueFormatter : IValueFormatter
    {
        private readonly IValueFormatter _originalFormatter;

        public OverrideValueFormatter(IValueFormatter originalFormatter)
        {
            _originalFormatter = originalFormatter;
        }

        public bool FormatValue(object value, string format, CaptureType captureType, IFormatProvider formatProvider,
            StringBuilder builder)
        {
            //Strip quotes of message templates
            if (captureType == CaptureType.Normal)
            {
                // Convert.GetTypeCode gives TypeCode.Empty for null, so a null value appends
                // nothing but still reports success; the string "abc" is written as abc.
                var c = Convert.GetTypeCode(value);

                switch (c)
                {
                    case TypeCode.String:
                        builder.Append(((string) value));
                        return true;
                    case TypeCode.Char:
                        builder.Append(((char) value));
                        return true;
                    case TypeCode.Empty:
                        return true;
                    default:
                        return _originalFormatter.FormatValue(value, format, captureType, formatProvider, builder);
                }
            }

            // Serialize (@) and stringify ($) captures always reach this line, so they keep the
            // wrapped formatter's rendering.
            return this._originalFormatter.FormatValue(value, format, captureType, formatProvider, builder);
        }
    }
}
