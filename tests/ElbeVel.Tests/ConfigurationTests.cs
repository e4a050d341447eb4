/*
 * Checks how the Configuration type is saved and restored, and what it derives from its fields.
 * Settings go through XmlSerializer to memory and back, so the tests see both the saved XML and
 * the values read back. Credentials and IsComplete are read after changing individual settings.
 * The copy constructor is checked by reflection over every instance field. WebFeedPath is checked
 * for how it splits a backslash path.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml.Serialization;
using GarbeBex.Data;
using Xunit;

namespace ElbeVel.Tests
{
	public class ConfigurationTests
	{
		[Fact]
		public void PasswordsAreStoredEncryptedInAppConfigAndReadBack()
		{
			// The passwords must not appear in the saved XML, but an EncPassword element must, so
			// the password is saved only in a sealed form.
			Configuration c = new Configuration();
			c.UserName = "alice";
			c.Password = "s3cret-pass";
			c.ProxyPassword = "proxy-pw";
			XmlSerializer x = new XmlSerializer(typeof(Configuration));
			MemoryStream ms = new MemoryStream();
			x.Serialize(ms, c);
			string xml = System.Text.Encoding.UTF8.GetString(ms.ToArray());
			Assert.DoesNotContain("s3cret-pass", xml);
			Assert.DoesNotContain("proxy-pw", xml);
			Assert.Contains("<EncPassword>", xml);

			// Rewinds the stream, because Serialize left it at the end and Deserialize would
			// otherwise have nothing to read.
			ms.Position = 0;
			Configuration back = (Configuration)x.Deserialize(ms);
			Assert.Equal("alice", back.UserName);
			Assert.Equal("s3cret-pass", back.Password);
			Assert.Equal("proxy-pw", back.ProxyPassword);
			// A new configuration gives the empty string as its password, not null.
			Assert.Equal("", new Configuration().Password);

			// A password with characters outside ASCII reads back as it was typed.
			c.Password = "p\u00e4ss-\u00f6";
			Assert.Equal("p\u00e4ss-\u00f6", c.Password);
			// The same password saved twice is not the same text: it is sealed with the user's key, not a fixed one.
			Configuration again = new Configuration();
			again.Password = "s3cret-pass";
			Assert.NotEqual(back.EncPassword, again.EncPassword);
			// A configuration saved before that still gives its password.
			again.EncPassword = "CPhAFk8LY/iiNIm9/8NMQs==";
			Assert.Equal("s3cret-pass", again.Password);
		}

		[Fact]
		public void CredentialsCarryTheDomainOnlyWhenOneIsSet()
		{
			Configuration c = new Configuration();
			c.UserName = "bob";
			c.Password = "pw";
			// With no DefaultDomain set, the credential's Domain is the empty string.
			NetworkCredential plain = (NetworkCredential)c.Credentials;
			Assert.Equal("bob", plain.UserName);
			Assert.Equal("pw", plain.Password);
			Assert.Equal("", plain.Domain);

			c.DefaultDomain = "CORP";
			Assert.Equal("CORP", ((NetworkCredential)c.Credentials).Domain);

			// Default credentials win over the name, password and domain still set: Assert.Same
			// requires the very CredentialCache.DefaultCredentials object, not an equal copy.
			c.UseDefaultCredentials = true;
			Assert.Same(CredentialCache.DefaultCredentials, c.Credentials);
		}

		[Fact]
		public void IsCompleteNeedsAUserNameOrDefaultCredentials()
		{
			Configuration c = new Configuration();
			// A new configuration is incomplete, a user name alone completes it, and with an empty
			// name UseDefaultCredentials alone completes it.
			Assert.False(c.IsComplete);
			c.UserName = "carol";
			Assert.True(c.IsComplete);
			c.UserName = "";
			c.UseDefaultCredentials = true;
			Assert.True(c.IsComplete);
		}

		[Fact]
		public void CopyConstructorKeepsEverySetting()
		{
			Configuration o = new Configuration();
			// give every field a value other than its default
			foreach(FieldInfo f in typeof(Configuration).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				object v = f.GetValue(o);
				if(f.FieldType == typeof(string)) f.SetValue(o, f.Name + "-x");
				else if(f.FieldType == typeof(bool)) f.SetValue(o, !(bool)v);
				else if(f.FieldType == typeof(int)) f.SetValue(o, (int)v + 7);
				else if(f.FieldType == typeof(DateTime)) f.SetValue(o, new DateTime(2001, 2, 3));
				else if(f.FieldType.IsEnum) f.SetValue(o, Enum.ToObject(f.FieldType, 1 + Convert.ToInt32(v) % 2));
				else if(f.FieldType == typeof(System.Collections.ArrayList)) f.SetValue(o, new System.Collections.ArrayList(new object[] { "1.2" }));
			}
			// Fields are compared with object.Equals, which for an ArrayList means the same
			// instance, so the copy passes only if it holds the same list object as the original.
			Configuration copy = new Configuration(o);
			foreach(FieldInfo f in typeof(Configuration).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				Assert.True(object.Equals(f.GetValue(o), f.GetValue(copy)), f.Name + " is not copied");
			}
		}

		[Fact]
		public void WebFeedPathGivesParentAndName()
		{
			// The parent is everything before the last backslash and the name is the rest; a path
			// with no backslash has an empty parent.
			WebFeedPath nested = new WebFeedPath(@"News\Tech\Feed A");
			Assert.Equal(@"News\Tech", nested.ParentFolder);
			Assert.Equal("Feed A", nested.Name);
			WebFeedPath top = new WebFeedPath("Feed B");
			Assert.Equal("", top.ParentFolder);
			Assert.Equal("Feed B", top.Name);
		}
	}
}
