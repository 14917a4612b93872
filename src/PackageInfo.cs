/*
 * Holds package metadata: an owning ProjectType, text fields such as the title, publisher and
 * website, hidden and read-only flags, a license kind and a Version. Each value has a getter and a
 * setter that store and return it exactly as given, with no checks, so nothing has to be set and
 * any unset string or version reads back as null.
 */
using System;

internal sealed class PackageInfo
{
	private ProjectType owner;

	private string title;

	private string description;

	private string publisher;

	private bool hidden;

	private LicenseKind license;

	private bool readOnly;

	private Version version;

	private string website;

	private string contact;

	private string company;

	private string product;

	private string vendor;

	private string notes;

	/// <summary>
	/// Leaves every field at its default: null for the strings and the version, false for both
	/// flags, and the type default for the owner and the license.
	/// </summary>
	public PackageInfo()
	{
	}

	public ProjectType GetOwner()
	{
			return owner;
	}

	public void SetOwner(ProjectType value)
	{
		owner = value;
	}

	public string GetTitle()
	{
			return title;
	}

	public void SetTitle(string value)
	{
		title = value;
	}

	public string GetDescription()
	{
			return description;
	}

	public void SetDescription(string value)
	{
		description = value;
	}

	public string GetPublisher()
	{
			return publisher;
	}

	public void SetPublisher(string value)
	{
		publisher = value;
	}

	public bool IsHidden()
	{
			return hidden;
	}

	public void SetHidden(bool value)
	{
		hidden = value;
	}

	public LicenseKind GetLicense()
	{
			return license;
	}

	public void SetLicense(LicenseKind value)
	{
		license = value;
	}

	public bool IsReadOnly()
	{
			return readOnly;
	}

	public void SetReadOnly(bool value)
	{
		readOnly = value;
	}

	public Version GetVersion()
	{
			return version;
	}

	/// <summary>
	/// Stores the Version reference itself; since System.Version is immutable, the caller cannot
	/// change it afterwards.
	/// </summary>
	public void SetVersion(Version value)
	{
		version = value;
	}

	public string GetWebsite()
	{
			return website;
	}

	public void SetWebsite(string value)
	{
		website = value;
	}

	public string GetContact()
	{
			return contact;
	}

	public void SetContact(string value)
	{
		contact = value;
	}

	public string GetCompany()
	{
            return company;
    }

	public void SetCompany(string value)
    {
            company = value;
    }

	public string GetProduct()
    {
            return product;
    }

	public void SetProduct(string value)
    {
            product = value;
    }

	public string GetVendor()
    {
            return vendor;
    }

	public void SetVendor(string value)
    {
            vendor = value;
    }

	public string GetNotes()
    {
            return notes;
    }

	public void SetNotes(string value)
    {
            notes = value;
    }
}
