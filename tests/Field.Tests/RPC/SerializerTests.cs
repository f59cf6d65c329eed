/*
 * Pins the XML the serializer writes for command arguments and reads back from replies. Argument
 * sends a value through CommandBuilder's simple or general path and returns the one Argument
 * element it produced. The other tests call Serializer directly, round-tripping values through
 * SerializeToString and Deserialize. Together they fix the wire rules for scalars, null, enums,
 * dates, lists, byte arrays, objects and missing members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;
using NordeBex.ClientLib.UserService;
using RalsaRo.RPC;
using RalsaRo.Xml;
using Xunit;

namespace Field.Tests.RPC
{
	/// <summary>
	/// The forms arguments and replies take on the wire.
	/// </summary>
	public class SerializerTests
	{
		/// <summary>
		/// The builder holds only this argument, so index 0 is the element just added.
		/// </summary>
		static string Argument<T>(T value, bool simple)
		{
			var cb = new BaseClient.CommandBuilder("C", 1);
			if (simple)
				cb.AddArgumentSimple("a", value);
			else
				cb.AddArgument("a", value);
			return cb.Arguments[0].ToString(SaveOptions.DisableFormatting);
		}

		[Fact]
		public void SimpleValuesAreInvariantText()
		{
			Assert.Equal("<Argument Name=\"a\">42</Argument>", Argument(42, true));
			Assert.Equal("<Argument Name=\"a\">true</Argument>", Argument(true, true));
			// Uses a dot as the decimal separator, as invariant formatting gives.
			Assert.Equal("<Argument Name=\"a\">1.5</Argument>", Argument(1.5, true));
			// The maximum uint is written unsigned, not wrapped to a negative number.
			Assert.Equal("<Argument Name=\"a\">4294967295</Argument>", Argument(uint.MaxValue, true));
			// Angle brackets and the ampersand are escaped as XML entities.
			Assert.Equal("<Argument Name=\"a\">a &lt;b&gt; &amp; \"c\"</Argument>", Argument("a <b> & “c”", true));
		}

		[Fact]
		public void NullIsMarked()
		{
			Assert.Equal("<Argument Name=\"a\" Null=\"true\" />", Argument<string>(null, true));
			Assert.Equal("<Argument Name=\"a\" Null=\"true\" />", Argument<List<int>>(null, false));
			// An empty string gives an element with no Null attribute, so empty and null stay
			// distinct on the wire.
			Assert.Equal("<Argument Name=\"a\"></Argument>", Argument("", true));
		}

		[Fact]
		public void EnumsAreMemberNames()
		{
			Assert.Equal("<Argument Name=\"a\">EU</Argument>", Argument(RegionEnum.EU, false));
			// Reading maps the element's text back to the enum member of the same name.
			Assert.Equal(AuthenticationMethodReferenceEnum.EmailOneTimePassword, new Serializer().Deserialize<AuthenticationMethodReferenceEnum>(XElement.Parse("<v>EmailOneTimePassword</v>")));
		}

		[Fact]
		public void DatesKeepTheirKind()
		{
			var utc = new DateTime(2026, 12, 14, 8, 30, 0, DateTimeKind.Utc);

			// A UTC value is written with a trailing Z. Reading that text back must give Kind Utc,
			// not a local time.
			Assert.Equal("<Argument Name=\"a\">2026-12-14T08:30:00Z</Argument>", Argument(utc, true));
			var back = new Serializer().Deserialize<DateTime>(XElement.Parse("<v>2026-12-14T08:30:00Z</v>"));
			Assert.Equal(utc, back);
			Assert.Equal(DateTimeKind.Utc, back.Kind);
		}

		[Fact]
		public void ListsHoldOneItemPerEntry()
		{
			// A null entry keeps its place as an Item marked Null="true".
			Assert.Equal("<Argument Name=\"a\"><Item>x</Item><Item Null=\"true\" /></Argument>", Argument(new List<string> { "x", null }, false));
			Assert.Equal(new List<int> { 3, 4 }, new Serializer().Deserialize<List<int>>(XElement.Parse("<v><Item>3</Item><Item>4</Item></v>")));
			// A byte array is written as one base64 text, not as a list of Items.
			Assert.Equal("<Argument Name=\"a\">AQID</Argument>", Argument(new byte[] { 1, 2, 3 }, false));
		}

		[Fact]
		public void ObjectsHoldOneElementPerMember()
		{
			var identity = new UserIdentity { ValueType = UserIdentityTypeEnum.Login, Value = "ada@example.com" };

			var xml = Argument(identity, false);
			// Deserialize reads the members whatever the root element is called, here Argument.
			var back = new Serializer().Deserialize<UserIdentity>(XElement.Parse(xml));

			// Each member becomes an element named after it, in declaration order.
			Assert.Equal("<Argument Name=\"a\"><ValueType>Login</ValueType><Value>ada@example.com</Value></Argument>", xml);
			Assert.Equal(identity.Value, back.Value);
			Assert.Equal(identity.ValueType, back.ValueType);
		}

		[Fact]
		public void ObjectTypedMembersCarryTheirType()
		{
			var holder = new Holder { Any = 5L, Items = new Dictionary<string, int> { ["k"] = 2 } };

			// Round trip through text. Any must come back as a long, not an int, which shows
			// object-typed members carry their type.
			var back = new Serializer().Deserialize<Holder>(new Serializer().SerializeToString(holder));

			Assert.Equal(5L, back.Any);
			Assert.Equal(2, back.Items["k"]);
		}

		[Fact]
		public void MissingRequiredMemberThrowsAndMissingOptionalMemberDoesNot()
		{
			var serializer = new Serializer();

			// Removing the EnableEotp element shows an optional member may be absent. The Replace
			// only matches the unformatted output of its default value.
			var user = serializer.Deserialize<ViewElevatedUser>(serializer.SerializeToString(new ViewElevatedUser { ID = 3 }).Replace("<EnableEotp>false</EnableEotp>", ""));
			// RealmID is required on ViewUser, so its absence throws and the exception names the
			// member.
			var e = Assert.Throws<Serializer.ArgumentMissingException>(() => serializer.Deserialize<ViewUser>("<ViewUser><ID>3</ID></ViewUser>"));

			Assert.Equal(3, user.ID);
			Assert.Equal("RealmID", e.MemberName);
		}

		[Fact]
		public void SimpleArgumentRefusesObjects()
		{
			// A class instance has no simple text form, so the simple path refuses it with
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => new BaseClient.CommandBuilder("C", 1).AddArgumentSimple("a", new UserIdentity()));
		}

		/// <summary>
		/// Uses public fields rather than properties, so the round trip also covers field members.
		/// </summary>
		public class Holder
		{
			public object Any;
			public Dictionary<string, int> Items;
		}
	}
}
