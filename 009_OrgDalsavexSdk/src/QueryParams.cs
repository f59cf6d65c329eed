/*
 * Exposes a Java enum to C# as a sealed wrapper class, so C# code can read its constants, look one
 * up by name, or list them all. Every static property, ValueOf and Values goes through the one
 * shared _members table, which names the Java class and turns member keys into JNI field and
 * method lookups. Each property read fetches a static field from the Java class over JNI and wraps
 * the returned local reference in a QueryParams object. The overrides near the end point the base
 * class at this Java class rather than at java.lang.Enum. The internal constructor is how wrapping
 * builds instances from an existing Java handle.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Org.Dalsavex.Sdk {
	// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']"
	[global::Android.Runtime.Register ("org/dalsavex/sdk/QueryParams", DoNotGenerateAcw=true)]
	public sealed class QueryParams : global::Java.Lang.Enum {


		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='ACTION_NAME']"
		[Register ("ACTION_NAME")]
		public static global::Org.Dalsavex.Sdk.QueryParams ActionName {
			// Each property in this class follows one pattern: a JNI static-field read on every
			// call, with nothing cached on the C# side, so reads inside a tight loop pay the JNI
			// cost each time.
			get {
				// The key is the Java field name, a dot, then its JNI type descriptor (L, the
				// slash-separated class name, a semicolon); both parts must match the Java class
				// exactly or the field lookup fails at run time. TransferLocalRef hands the fresh
				// local reference to GetObject, which takes over releasing it, so repeated reads
				// do not pile up local references.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("ACTION_NAME.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='API_VERSION']"
		[Register ("API_VERSION")]
		public static global::Org.Dalsavex.Sdk.QueryParams ApiVersion {
			// Same read keyed on API_VERSION; the C# property name can change freely, but the key
			// string and the Register name must stay the Java field name.
			get {
				// A Java enum has exactly one object per constant, so the Java object behind this
				// value is the same on every read, even if the C# wrapper object is not.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("API_VERSION.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='CAMPAIGN_KEYWORD']"
		[Register ("CAMPAIGN_KEYWORD")]
		public static global::Org.Dalsavex.Sdk.QueryParams CampaignKeyword {
			// ValueOf("CAMPAIGN_KEYWORD") reaches the same Java constant as this property, since
			// an enum's valueOf matches the exact constant name.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("CAMPAIGN_KEYWORD.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='CAMPAIGN_NAME']"
		[Register ("CAMPAIGN_NAME")]
		public static global::Org.Dalsavex.Sdk.QueryParams CampaignName {
			// No setter exists because a Java enum constant is a static final field; reading is
			// the only access.
			get {
				// The generic argument makes GetObject hand back the handle wrapped as a
				// QueryParams rather than as a plain Java object.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("CAMPAIGN_NAME.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='CONTENT_INTERACTION']"
		[Register ("CONTENT_INTERACTION")]
		public static global::Org.Dalsavex.Sdk.QueryParams ContentInteraction {
			// Reads CONTENT_INTERACTION; the descriptor names QueryParams because each constant's
			// field is typed as the enum itself.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("CONTENT_INTERACTION.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='CONTENT_NAME']"
		[Register ("CONTENT_NAME")]
		public static global::Org.Dalsavex.Sdk.QueryParams ContentName {
			// Reads CONTENT_NAME the same way; _members is initialized before this static getter
			// first uses it.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("CONTENT_NAME.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='CONTENT_PIECE']"
		[Register ("CONTENT_PIECE")]
		public static global::Org.Dalsavex.Sdk.QueryParams ContentPiece {
			// Reads CONTENT_PIECE; a mistyped key would compile and only fail once the property is
			// read.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("CONTENT_PIECE.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='CONTENT_TARGET']"
		[Register ("CONTENT_TARGET")]
		public static global::Org.Dalsavex.Sdk.QueryParams ContentTarget {
			// Reads CONTENT_TARGET; the key and the Register name must change together if the Java
			// field is renamed.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("CONTENT_TARGET.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='DATETIME_OF_REQUEST']"
		[Register ("DATETIME_OF_REQUEST")]
		public static global::Org.Dalsavex.Sdk.QueryParams DatetimeOfRequest {
			// Reads DATETIME_OF_REQUEST; the C# name only drops the underscores and changes case,
			// and the Java name stays in the key.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("DATETIME_OF_REQUEST.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='DISCOUNT']"
		[Register ("DISCOUNT")]
		public static global::Org.Dalsavex.Sdk.QueryParams Discount {
			// Reads DISCOUNT with the same field-name-plus-descriptor key.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("DISCOUNT.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='DOWNLOAD']"
		[Register ("DOWNLOAD")]
		public static global::Org.Dalsavex.Sdk.QueryParams Download {
			// Reads DOWNLOAD; a caller that needs the value often can keep it in a local to skip
			// the JNI round trip.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("DOWNLOAD.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='ECOMMERCE_ITEMS']"
		[Register ("ECOMMERCE_ITEMS")]
		public static global::Org.Dalsavex.Sdk.QueryParams EcommerceItems {
			// Reads ECOMMERCE_ITEMS; ownership of the local reference passes to GetObject exactly
			// as in the other getters.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("ECOMMERCE_ITEMS.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='EVENT_ACTION']"
		[Register ("EVENT_ACTION")]
		public static global::Org.Dalsavex.Sdk.QueryParams EventAction {
			// Reads EVENT_ACTION; the getter returns whatever QueryParams wrapper GetObject
			// produces for the handle.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("EVENT_ACTION.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='EVENT_CATEGORY']"
		[Register ("EVENT_CATEGORY")]
		public static global::Org.Dalsavex.Sdk.QueryParams EventCategory {
			// Reads EVENT_CATEGORY through the shared static-field accessor on _members.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("EVENT_CATEGORY.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='EVENT_NAME']"
		[Register ("EVENT_NAME")]
		public static global::Org.Dalsavex.Sdk.QueryParams EventName {
			// Reads EVENT_NAME; ValueOf("EVENT_NAME") yields the same Java constant.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("EVENT_NAME.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='EVENT_VALUE']"
		[Register ("EVENT_VALUE")]
		public static global::Org.Dalsavex.Sdk.QueryParams EventValue {
			// Reads EVENT_VALUE; the property has no parameters, so no argument buffer is needed,
			// unlike ValueOf.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("EVENT_VALUE.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='FIRST_VISIT_TIMESTAMP']"
		[Register ("FIRST_VISIT_TIMESTAMP")]
		public static global::Org.Dalsavex.Sdk.QueryParams FirstVisitTimestamp {
			// Reads FIRST_VISIT_TIMESTAMP using the same key format as its neighbours.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("FIRST_VISIT_TIMESTAMP.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='GOAL_ID']"
		[Register ("GOAL_ID")]
		public static global::Org.Dalsavex.Sdk.QueryParams GoalId {
			// Reads GOAL_ID; the Java constant returned is fixed for the life of the Java class.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("GOAL_ID.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='HOURS']"
		[Register ("HOURS")]
		public static global::Org.Dalsavex.Sdk.QueryParams Hours {
			// Reads HOURS; this getter holds no state of its own between calls.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("HOURS.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='LANGUAGE']"
		[Register ("LANGUAGE")]
		public static global::Org.Dalsavex.Sdk.QueryParams Language {
			// Reads LANGUAGE via a static field lookup on the QueryParams Java class.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("LANGUAGE.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='LINK']"
		[Register ("LINK")]
		public static global::Org.Dalsavex.Sdk.QueryParams Link {
			// Reads LINK; like every getter here, the lookup key is built from the Java name, not
			// from the C# one.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("LINK.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='MINUTES']"
		[Register ("MINUTES")]
		public static global::Org.Dalsavex.Sdk.QueryParams Minutes {
			// Reads MINUTES with the same TransferLocalRef handling as the rest.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("MINUTES.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='ORDER_ID']"
		[Register ("ORDER_ID")]
		public static global::Org.Dalsavex.Sdk.QueryParams OrderId {
			// Reads ORDER_ID; the descriptor suffix is identical for every constant, and only the
			// field name differs.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("ORDER_ID.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='PREVIOUS_VISIT_TIMESTAMP']"
		[Register ("PREVIOUS_VISIT_TIMESTAMP")]
		public static global::Org.Dalsavex.Sdk.QueryParams PreviousVisitTimestamp {
			// Reads PREVIOUS_VISIT_TIMESTAMP; the Register attribute carries the Java field name.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("PREVIOUS_VISIT_TIMESTAMP.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='RANDOM_NUMBER']"
		[Register ("RANDOM_NUMBER")]
		public static global::Org.Dalsavex.Sdk.QueryParams RandomNumber {
			// Reads RANDOM_NUMBER; the constant itself is fixed, and nothing random happens in
			// this getter.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("RANDOM_NUMBER.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='RECORD']"
		[Register ("RECORD")]
		public static global::Org.Dalsavex.Sdk.QueryParams Record {
			// Reads RECORD through the same static-field path.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("RECORD.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='REFERRER']"
		[Register ("REFERRER")]
		public static global::Org.Dalsavex.Sdk.QueryParams Referrer {
			// Reads REFERRER; the key must keep the Java spelling exactly as it is.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("REFERRER.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='REVENUE']"
		[Register ("REVENUE")]
		public static global::Org.Dalsavex.Sdk.QueryParams Revenue {
			// Reads REVENUE; a fresh JNI read happens on each access.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("REVENUE.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='SCREEN_RESOLUTION']"
		[Register ("SCREEN_RESOLUTION")]
		public static global::Org.Dalsavex.Sdk.QueryParams ScreenResolution {
			// Reads SCREEN_RESOLUTION using the shared _members accessor.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("SCREEN_RESOLUTION.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='SCREEN_SCOPE_CUSTOM_VARIABLES']"
		[Register ("SCREEN_SCOPE_CUSTOM_VARIABLES")]
		[Obsolete ("deprecated")]
		public static global::Org.Dalsavex.Sdk.QueryParams ScreenScopeCustomVariables {
			// Marked Obsolete, so C# callers get a compiler warning, but the read itself is the
			// same as in the other getters and still returns the Java constant.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("SCREEN_SCOPE_CUSTOM_VARIABLES.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='SEARCH_CATEGORY']"
		[Register ("SEARCH_CATEGORY")]
		public static global::Org.Dalsavex.Sdk.QueryParams SearchCategory {
			// Reads SEARCH_CATEGORY; the key and the Register name agree, as they must.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("SEARCH_CATEGORY.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='SEARCH_KEYWORD']"
		[Register ("SEARCH_KEYWORD")]
		public static global::Org.Dalsavex.Sdk.QueryParams SearchKeyword {
			// Reads SEARCH_KEYWORD with the field-name-plus-descriptor key.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("SEARCH_KEYWORD.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='SEARCH_NUMBER_OF_HITS']"
		[Register ("SEARCH_NUMBER_OF_HITS")]
		public static global::Org.Dalsavex.Sdk.QueryParams SearchNumberOfHits {
			// Reads SEARCH_NUMBER_OF_HITS; long Java names map to Pascal-cased C# names, while the
			// key keeps the original.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("SEARCH_NUMBER_OF_HITS.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='SECONDS']"
		[Register ("SECONDS")]
		public static global::Org.Dalsavex.Sdk.QueryParams Seconds {
			// Reads SECONDS; ownership of the local reference is handed to GetObject.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("SECONDS.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='SEND_IMAGE']"
		[Register ("SEND_IMAGE")]
		public static global::Org.Dalsavex.Sdk.QueryParams SendImage {
			// Reads SEND_IMAGE via the static-field path shared by all these properties.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("SEND_IMAGE.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='SESSION_START']"
		[Register ("SESSION_START")]
		public static global::Org.Dalsavex.Sdk.QueryParams SessionStart {
			// Reads SESSION_START; repeated reads return the same Java constant.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("SESSION_START.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='SHIPPING']"
		[Register ("SHIPPING")]
		public static global::Org.Dalsavex.Sdk.QueryParams Shipping {
			// Reads SHIPPING using the same lookup as the other getters.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("SHIPPING.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='SITE_ID']"
		[Register ("SITE_ID")]
		public static global::Org.Dalsavex.Sdk.QueryParams SiteId {
			// Reads SITE_ID; the getter is static and needs no QueryParams instance.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("SITE_ID.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='SUBTOTAL']"
		[Register ("SUBTOTAL")]
		public static global::Org.Dalsavex.Sdk.QueryParams Subtotal {
			// Reads SUBTOTAL through _members.StaticFields.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("SUBTOTAL.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='TAX']"
		[Register ("TAX")]
		public static global::Org.Dalsavex.Sdk.QueryParams Tax {
			// Reads TAX; the short name still carries the full descriptor suffix.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("TAX.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='TOTAL_NUMBER_OF_VISITS']"
		[Register ("TOTAL_NUMBER_OF_VISITS")]
		public static global::Org.Dalsavex.Sdk.QueryParams TotalNumberOfVisits {
			// Reads TOTAL_NUMBER_OF_VISITS with the shared key format.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("TOTAL_NUMBER_OF_VISITS.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='URL_PATH']"
		[Register ("URL_PATH")]
		public static global::Org.Dalsavex.Sdk.QueryParams UrlPath {
			// Reads URL_PATH; changing the key's descriptor part would point the lookup at a field
			// of another type.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("URL_PATH.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='USER_AGENT']"
		[Register ("USER_AGENT")]
		public static global::Org.Dalsavex.Sdk.QueryParams UserAgent {
			// Reads USER_AGENT through the same JNI static-field read.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("USER_AGENT.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='USER_ID']"
		[Register ("USER_ID")]
		public static global::Org.Dalsavex.Sdk.QueryParams UserId {
			// Reads USER_ID; Values() also contains this constant, at its declaration position.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("USER_ID.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='VISITOR_ID']"
		[Register ("VISITOR_ID")]
		public static global::Org.Dalsavex.Sdk.QueryParams VisitorId {
			// Reads VISITOR_ID with the same TransferLocalRef wrapping.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("VISITOR_ID.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/field[@name='VISIT_SCOPE_CUSTOM_VARIABLES']"
		[Register ("VISIT_SCOPE_CUSTOM_VARIABLES")]
		[Obsolete ("deprecated")]
		public static global::Org.Dalsavex.Sdk.QueryParams VisitScopeCustomVariables {
			// Obsolete like ScreenScopeCustomVariables; using it gives a compiler warning, but it
			// still resolves VISIT_SCOPE_CUSTOM_VARIABLES at run time.
			get {
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (_members.StaticFields.GetObjectValue ("VISIT_SCOPE_CUSTOM_VARIABLES.Lorg/dalsavex/sdk/QueryParams;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}
		
		/// <summary>
		/// This hides the base member of the same name. It yields the JNI class handle for
		/// org/dalsavex/sdk/QueryParams rather than for java.lang.Enum.
		/// </summary>
		internal static new IntPtr class_ref {
			// Hiding with new matters because a static member cannot be overridden; code that
			// names QueryParams.class_ref gets this handle, not the base one.
			get {
				// The handle comes from _members' resolved peer type, so it is the same class the
				// static getters and methods read from.
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// The base Java.Lang.Object consults this table for its own JNI calls on this instance, so
		/// returning _members ties those calls to the QueryParams Java class.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports the Java class at the level of this wrapper type, so the base class works
		/// against QueryParams rather than java.lang.Enum.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// The managed counterpart of ThresholdClass; _members was built with typeof(QueryParams),
		/// so this yields that type.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
		/// <summary>
		/// Built once per type from the JNI class name and the managed type; every static accessor,
		/// ValueOf, Values and the overrides above share it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/QueryParams", typeof (QueryParams));

		/// <summary>
		/// Used when a Java handle is wrapped, as in GetObject; transfer says whether the new
		/// wrapper takes ownership of javaReference. It is internal because a Java enum's constants
		/// cannot be created from C#.
		/// </summary>
		internal QueryParams (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lorg/dalsavex/sdk/QueryParams;", "")]
		public static unsafe global::Org.Dalsavex.Sdk.QueryParams ValueOf (string name)
		{
			// Converts the C# string to a Java string, which yields a local reference that this
			// method must release itself.
			IntPtr native_name = JNIEnv.NewString (name);
			// The try ensures the Java string is deleted even if the Java call throws.
			try {
				// One JNI argument slot on the stack, matching valueOf's single String parameter.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				// A Java enum's valueOf throws if no constant has exactly this name, and that Java
				// exception reaches the C# caller. For example, "EVENT_NAME" matches, but
				// "event_name" does not.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lorg/dalsavex/sdk/QueryParams;", __args);
				// The result is wrapped the same way as in the static getters, with the local
				// reference handed over.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Runs after the call whether it succeeded or not, so the argument's local
				// reference never outlives this method.
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='QueryParams']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lorg/dalsavex/sdk/QueryParams;", "")]
		public static unsafe global::Org.Dalsavex.Sdk.QueryParams[] Values ()
		{
			// values takes no arguments, so null is passed instead of an argument buffer.
			try {
				// A Java enum's values() returns a new array of every constant in declaration
				// order.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("values.()[Lorg/dalsavex/sdk/QueryParams;", null);
				// GetArray copies the Java array into a managed QueryParams[] and, through
				// TransferLocalRef, takes over releasing the array's local reference; the elements
				// are wrapped like the getters' results.
				return (global::Org.Dalsavex.Sdk.QueryParams[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Org.Dalsavex.Sdk.QueryParams));
			} finally {
			}
		}
	}
}
