/*
 * Declares two enums in the ABServer namespace: one with explicit numeric values for notification
 * channels, and one listing trigger points numbered from zero in declaration order.
 */
using ABGeneral;

namespace ABServer
{
    [SmartAssembly.Attributes.DoNotObfuscate]
    [SmartAssembly.Attributes.DoNotObfuscateType]
	public enum ABNotificationType
	{
		[SmartAssembly.Attributes.DoNotObfuscateEnumValue]
        AsApplicable,
        [SmartAssembly.Attributes.DoNotObfuscateEnumValue]
        Email = 2,
        [SmartAssembly.Attributes.DoNotObfuscateEnumValue]
        SMS = 3,
        [SmartAssembly.Attributes.DoNotObfuscateEnumValue]
        WhatsApp = 4
	}
	[SmartAssembly.Attributes.DoNotObfuscate]
    [SmartAssembly.Attributes.DoNotObfuscateType]
	public enum ABCalledFrom
	{
		[SmartAssembly.Attributes.DoNotObfuscateEnumValue]
        VoucherCreate,
        [SmartAssembly.Attributes.DoNotObfuscateEnumValue]
        VoucherEdit,
        [SmartAssembly.Attributes.DoNotObfuscateEnumValue]
        VoucherApproved,
        [SmartAssembly.Attributes.DoNotObfuscateEnumValue]
        SendEmail,
        [SmartAssembly.Attributes.DoNotObfuscateEnumValue]
        SendEmailLink,
        [SmartAssembly.Attributes.DoNotObfuscateEnumValue]
        SendSMS,
        [SmartAssembly.Attributes.DoNotObfuscateEnumValue]
        SendEmailSMS,
        [SmartAssembly.Attributes.DoNotObfuscateEnumValue]
        VoucherAutoApproved,
        [SmartAssembly.Attributes.DoNotObfuscateEnumValue]
        SendWhatsApp
	}
}
