/*
 * Reads and writes rows of the Recipients table for general contacts, vendors and manufacturers,
 * using the Client supplied by DataAccessObject. Every write method sends parameterised SQL
 * through Client.Execute, then refreshes the "Recipients" entry in DataSetCaching and clears the
 * same name from CacheClient when one is configured. Insert returns the value from Execute, and
 * the code uses that value as the new row's RecipientId. A contact type is a column name set to 1
 * in its own statement after the main insert or update. A manufacturer's order and return
 * addresses are stored as separate Recipients rows, linked through RecipientOrderId and
 * RecipientReturnId, and kept in step by updateRecipientsOrderAndReturn.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
  /// <summary>
  /// All members act on the single Recipients table and use the "Recipients" cache name. Vendor and
  /// manufacturer rows differ from general contacts only by their flag columns and by how fields
  /// map to columns.
  /// </summary>
  public class Recipients : DataAccessObject, IRecipients
  {
    /// <summary>
    /// Uses the same "Recipients" name that every write method below passes to
    /// DataSetCaching.Update and ClearCache.
    /// </summary>
    public DataSet Get( )
    {
      return Client.GetDataSetByName( "Recipients" );
    }

    /// <summary>
    /// Inserts a general contact row with neither the Manufacturer nor the Vendor flag named, so
    /// those columns take whatever value the table assigns when they are left out. strContactType
    /// is not a column in the INSERT. It is applied afterwards by a separate UPDATE on the new id.
    /// </summary>
    public Int32 Insert(
      string strName,
      string strEmail,
      string strPhone,
      string strFax,
      string strOrganization,
      string strFirstName,
      string strMiddle,
      string strLastName,
      string strAddress,
      bool bDisabled,
      string strExtension,
      string strAltWorkPhone,
      string strHomePhone,
      string strCellPhone,
      string strNotes,
      string strCity,
      string strState,
      string strZip,
      string strZip4,
      string strPagerPhone,
      Int32 nExternalId,
      string strContactType )
    {
      // Columns and VALUES placeholders match by position. Each ?Name placeholder must have a key
      // with exactly that spelling in the dictionary below.
      string sz = @"INSERT INTO Recipients (RecipientName, RecipientEmail, RecipientPhone, RecipientFax, RecipientOrganization, FirstName, Middle, LastName, RecipientAddress, Disabled, Extension, RecipientAltWorkPhone,RecipientHomePhone,  RecipientCellPhone, Notes, City, State, Zip, Zip4, RecipientPagerPhone, ExternalId)
                          VALUES (?RecipientName, ?RecipientEmail, ?RecipientPhone, ?RecipientFax, ?RecipientOrganization, ?FirstName, ?Middle, ?LastName, ?RecipientAddress, ?Disabled, ?Extension, ?RecipientAltWorkPhone, ?RecipientHomePhone,  ?RecipientCellPhone, ?Notes, ?City, ?State, ?Zip, ?Zip4, ?RecipientPagerPhone, ?ExternalId)";

      // Keys include the ? prefix. Disabled is passed as a bool and ExternalId as an Int32, and
      // all the other fields are passed as strings.
      var parameters = new Dictionary<string, Object>() {
            { "?RecipientName", strName},
            { "?RecipientEmail", strEmail },
            { "?RecipientPhone", strPhone },
            { "?RecipientFax", strFax },
            { "?RecipientOrganization", strOrganization },
            { "?FirstName", strFirstName },
            { "?Middle", strMiddle},
            { "?LastName", strLastName},
            { "?RecipientAddress", strAddress },
            { "?Disabled", bDisabled },
      { "?Extension", strExtension},
      { "?RecipientAltWorkPhone", strAltWorkPhone},
      { "?RecipientHomePhone", strHomePhone},
      { "?RecipientCellPhone", strCellPhone},
      { "?Notes", strNotes},
            { "?City", strCity},
            { "?State", strState },
            { "?Zip", strZip },
            { "?Zip4", strZip4},
      { "?RecipientPagerPhone", strPagerPhone},
      { "?ExternalId", nExternalId },
          };

      // The return value is treated as the new RecipientId. UpdateContactType receives it below,
      // and updateRecipientsOrderAndReturn stores it as an order or return link.
      var result = Client.Execute(sz, parameters);

      // Skips the extra UPDATE for null or "", so a caller that passes "" gets a plain insert.
      // UpdateContactType repeats this check and also rejects names with other characters.
      if (strContactType != null && strContactType != "")
      {
        this.UpdateContactType(result, strContactType);
      }

      // When a contact type was applied, UpdateContactType has already refreshed the caches. This
      // second refresh runs after every step of the insert has finished.
      Client.DataSetCaching.Update("Recipients");
      // CacheClient is optional. When it is null, only DataSetCaching is refreshed.
      Client.CacheClient?.ClearCache("Recipients");

      return result;
    }

    /// <summary>
    /// Inserts a manufacturer row with Manufacturer = 1, then creates its linked order and return
    /// address rows. The helper reads the new row back by id, so it can only run after the INSERT
    /// has completed.
    /// </summary>
    public Int32 InsertManufacturer(
      string strName,
      string strEmail,
      string strPhone,
      string strFax,
      string strOrganization,
      string strFirstName,
      string strMiddle,
      string strLastName,
      string strAddress,
      bool bDisabled,
      string strExtension,
      string strAltWorkPhone,
      string strHomePhone,
      string strCellPhone,
      string strNotes,
      string strCity,
      string strState,
      string strZip,
      string strZip4,
      string strPagerPhone,
      Int32 nExternalId,
      string strAddressOrder,
      string strCityOrder,
      string strStateOrder,
      string strZipOrder,
      string strZip4Order,
      string strPhoneOrder,
      string strFaxOrder,
      string strAddressReturn,
      string strCityReturn,
      string strStateReturn,
      string strZipReturn,
      string strZip4Return,
      string strPhoneReturn,
      string strFaxReturn )
    {
      string sz = @"INSERT INTO Recipients (RecipientName, RecipientEmail, RecipientPhone, RecipientFax, RecipientOrganization, FirstName, Middle, LastName, RecipientAddress, Disabled, Extension, RecipientAltWorkPhone,RecipientHomePhone,  RecipientCellPhone, Notes, City, State, Zip, Zip4, RecipientPagerPhone, ExternalId, Manufacturer)
                          VALUES (?RecipientName, ?RecipientEmail, ?RecipientPhone, ?RecipientFax, ?RecipientOrganization, ?FirstName, ?Middle, ?LastName, ?RecipientAddress, ?Disabled, ?Extension, ?RecipientAltWorkPhone, ?RecipientHomePhone,  ?RecipientCellPhone, ?Notes, ?City, ?State, ?Zip, ?Zip4, ?RecipientPagerPhone, ?ExternalId, ?Manufacturer)";

      // The flag is bound as the integer 1, not as a bool like Disabled.
      var parameters = new Dictionary<string, Object>() {
            { "?RecipientName", strName},
            { "?RecipientEmail", strEmail },
            { "?RecipientPhone", strPhone },
            { "?RecipientFax", strFax },
            { "?RecipientOrganization", strOrganization },
            { "?FirstName", strFirstName },
            { "?Middle", strMiddle},
            { "?LastName", strLastName},
            { "?RecipientAddress", strAddress },
            { "?Disabled", bDisabled },
      { "?Extension", strExtension},
      { "?RecipientAltWorkPhone", strAltWorkPhone},
      { "?RecipientHomePhone", strHomePhone},
      { "?RecipientCellPhone", strCellPhone},
      { "?Notes", strNotes},
            { "?City", strCity},
            { "?State", strState },
            { "?Zip", strZip },
            { "?Zip4", strZip4},
      { "?RecipientPagerPhone", strPagerPhone},
      { "?ExternalId", nExternalId },
      { "?Manufacturer", 1 },
          };

      var result = Client.Execute(sz, parameters);
      // The helper calls Insert, UpdateOrderReturn, UpdateOrder and UpdateReturn, and each of them
      // refreshes the caches itself. The refresh below runs after every link has been written.
      this.updateRecipientsOrderAndReturn(
        result,
        strAddressOrder,
        strCityOrder,
        strStateOrder,
        strZipOrder,
        strZip4Order,
        strPhoneOrder,
        strFaxOrder,
        strAddressReturn,
        strCityReturn,
        strStateReturn,
        strZipReturn,
        strZip4Return,
        strPhoneReturn,
        strFaxReturn );

      Client.DataSetCaching.Update("Recipients");
      Client.CacheClient?.ClearCache("Recipients");

      return result;
    }

    /// <summary>
    /// Inserts a vendor row with Vendor = 1. It leaves out FirstName, Middle, LastName, Extension
    /// and RecipientPagerPhone, takes no contact type and creates no order or return rows.
    /// </summary>
    public Int32 InsertVendor(
      string strName,
      string strEmail,
      string strPhone,
      string strFax,
      string strOrganization,
      string strAddress,
      bool bDisabled,
      string strAltWorkPhone,
      string strHomePhone,
      string strCellPhone,
      string strNotes,
      string strCity,
      string strState,
      string strZip,
      string strZip4,
      Int32 nExternalId )
    {
      var sz = @"INSERT INTO Recipients (RecipientName, RecipientEmail, RecipientPhone, RecipientFax, RecipientOrganization, RecipientAddress, Disabled, RecipientAltWorkPhone,RecipientHomePhone,  RecipientCellPhone, Notes, City, State, Zip, Zip4, ExternalId, Vendor)
                          VALUES (?RecipientName, ?RecipientEmail, ?RecipientPhone, ?RecipientFax, ?RecipientOrganization, ?RecipientAddress, ?Disabled, ?RecipientAltWorkPhone, ?RecipientHomePhone,  ?RecipientCellPhone, ?Notes, ?City, ?State, ?Zip, ?Zip4, ?ExternalId, ?Vendor)";

      var parameters = new Dictionary<string, Object>() {
            { "?RecipientName", strName},
            { "?RecipientEmail", strEmail },
            { "?RecipientPhone", strPhone },
            { "?RecipientFax", strFax },
            { "?RecipientOrganization", strOrganization },
            { "?RecipientAddress", strAddress },
            { "?Disabled", bDisabled },
            { "?RecipientAltWorkPhone", strAltWorkPhone},
            { "?RecipientHomePhone", strHomePhone},
            { "?RecipientCellPhone", strCellPhone},
            { "?Notes", strNotes},
            { "?City", strCity},
            { "?State", strState },
            { "?Zip", strZip },
            { "?Zip4", strZip4},
            { "?ExternalId", nExternalId },
            { "?Vendor", 1 },
          };

      var result = Client.Execute( sz, parameters );

      Client.DataSetCaching.Update("Recipients");
      Client.CacheClient?.ClearCache("Recipients");

      return result;
    }

    /// <summary>
    /// Sets one flag column, named by strContactType, to 1 on a single row. A column name cannot be
    /// bound as a parameter, so it is placed into the SQL text. For this reason it must be
    /// non-empty and contain only letters, digits or '_'. char.IsLetterOrDigit accepts Unicode
    /// letters, not just ASCII ones. For example, "Customer_2" passes, while "Cust-2" or "a b"
    /// returns at once with no SQL run and no cache refresh.
    /// </summary>
    public void UpdateContactType( Int32 nRecipientId, string strContactType )
    {
      if (string.IsNullOrEmpty(strContactType) || !strContactType.All(ch => char.IsLetterOrDigit(ch) || ch == '_'))
        return;

      // The backticks quote the column name as a MySQL identifier. Only the named column changes,
      // and other flag columns on the row keep their values.
      var sz = "UPDATE Recipients SET `" + strContactType + "` = 1 WHERE RecipientId = ?RecipientId";
      var parameters = new Dictionary<string, Object>() { { "?RecipientId", nRecipientId } };

      Client.Execute( sz, parameters );

      Client.DataSetCaching.Update("Recipients");
      Client.CacheClient?.ClearCache("Recipients");
    }

    /// <summary>
    /// Rewrites every editable contact field of one row, including Disabled, the extra phones,
    /// Notes and RecipientPagerPhone. It leaves ExternalId and the Manufacturer and Vendor flags
    /// untouched, then optionally sets a contact type.
    /// </summary>
    public void UpdateContact(
      Int32 nRecipientId,
      string strName,
      string strEmail,
      string strPhone,
      string strFax,
      string strOrganization,
      string strFirstName,
      string strMiddle,
      string strLastName,
      string strAddress,
      bool bDisabled,
      string strExtension,
      string strAltWorkPhone,
      string strHomePhone,
      string strCellPhone,
      string strNotes,
      string strCity,
      string strState,
      string strZip,
      string strZip4,
      string strContactType,
      string strPagerPhone )

    {
      // The SET list orders columns differently from the dictionary below. Binding is by parameter
      // name, so the order of entries does not matter.
      string sz = "UPDATE Recipients SET RecipientName=?name, RecipientEmail=?email, RecipientPhone=?phone, RecipientFax=?fax, RecipientOrganization=?organization, FirstName=?firstname, Middle=?middle, LastName=?lastname, RecipientAddress=?address, Disabled=?disabled, Extension=?extension, RecipientCellPhone=?CellPhone, RecipientHomePhone=?HomePhone, RecipientAltWorkPhone=?AltWorkPhone, Notes=?Notes, City=?City, State=?State, Zip=?Zip, Zip4=?Zip4, RecipientPagerPhone=?PagerPhone " +
                " WHERE RecipientId=?recipientid";

      var parameters = new Dictionary<string, Object>() {
            { "?recipientid", nRecipientId },
            { "?name", strName },
            { "?email", strEmail },
            { "?phone", strPhone },
            { "?fax", strFax },
            { "?organization", strOrganization },
            { "?firstname", strFirstName },
            { "?middle", strMiddle },
            { "?lastname", strLastName },
            { "?address", strAddress },
            { "?disabled", bDisabled },
            { "?extension", strExtension },
            { "?AltWorkPhone", strAltWorkPhone },
            { "?HomePhone", strHomePhone },
            { "?CellPhone", strCellPhone },
            { "?Notes", strNotes },
            { "?City", strCity },
            { "?State", strState },
            { "?Zip", strZip },
            { "?Zip4", strZip4 },
            { "?PagerPhone", strPagerPhone },
      };

      Client.Execute( sz, parameters );

      // The contact type is applied after the main UPDATE, against the same id.
      if (strContactType != null && strContactType != "")
      {
        this.UpdateContactType(nRecipientId, strContactType);
      }

      Client.DataSetCaching.Update("Recipients");
      Client.CacheClient?.ClearCache("Recipients");
    }

    /// <summary>
    /// A narrower update than UpdateContact. It writes only the name, email, main phone, fax,
    /// organization, address and location fields. Disabled, Extension, the alternate phones, Notes
    /// and RecipientPagerPhone keep their stored values.
    /// </summary>
    public void Update(
      Int32 nRecipientId,
      string strName,
      string strEmail,
      string strPhone,
      string strFax,
      string strOrganization,
      string strFirstName,
      string strMiddle,
      string strLastName,
      string strAddress,
      string strCity,
      string strState,
      string strZip,
      string strZip4,
      string strContactType)
    {
      string sz = "UPDATE Recipients SET RecipientName=?name, RecipientEmail=?email, RecipientPhone=?phone, RecipientFax=?fax, RecipientOrganization=?organization, FirstName=?firstname, Middle=?middle, LastName=?lastname, RecipientAddress=?address, City=?City, State=?State, Zip=?Zip, Zip4=?Zip4 WHERE RecipientId=?recipientid";

      var parameters = new Dictionary<string, Object>() {
            { "?recipientid", nRecipientId },
            { "?name", strName },
            { "?email", strEmail },
            { "?phone", strPhone },
            { "?fax", strFax },
            { "?organization", strOrganization },
            { "?firstname", strFirstName },
            { "?middle", strMiddle },
            { "?lastname", strLastName },
            { "?address", strAddress },
            { "?City", strCity },
            { "?State", strState },
            { "?Zip", strZip },
            { "?Zip4", strZip4 },
          };

      Client.Execute( sz, parameters );

      if (strContactType != null && strContactType != "")
      {
        this.UpdateContactType(nRecipientId, strContactType);
      }

      Client.DataSetCaching.Update("Recipients");
      Client.CacheClient?.ClearCache("Recipients");
    }

    /// <summary>
    /// Field mapping differs from the contact methods: strName is stored in RecipientOrganization
    /// and strContact in RecipientName. The vendor id is matched against RecipientId.
    /// </summary>
    public void UpdateVendor(
      Int32 nVendorId,
      string strName,
      Int32 nExternalId,
      string strEmail,
      string strContact,
      string strAddress,
      string strCity,
      string strState,
      string strZip,
      string strZip4,
      string strPhone,
      string strFax,
      bool bDisabled,
      string strHomePhone,
      string strAltWkPhone,
      string strCellPhone,
      string strNotes )
    {
      string sz = "UPDATE Recipients SET RecipientOrganization=?name, ExternalId=?externalid, RecipientEmail=?email, RecipientName=?contact, RecipientAddress=?address, City=?city, State=?state, Zip=?zip, Zip4=?zip4, RecipientPhone=?phone, RecipientFax=?fax, Disabled=?disabled, RecipientCellPhone=?RecipientCellPhone, RecipientHomePhone=?RecipientHomePhone, RecipientAltWorkPhone=?RecipientAltWorkPhone, Notes=?Notes " +
          " WHERE RecipientId=?vendorid";


      // strState must not be null, because its Length is read. Values shorter than 4 characters
      // are upper-cased before binding, so "tx" is stored as "TX" while "Texas" is stored
      // unchanged. UpdateManufacturer does not do this.
      if (strState.Length < 4) strState = strState.ToUpper();

      var parameters = new Dictionary<string, Object>() {
            { "?vendorid", nVendorId },
            { "?name", strName },
            { "?externalid", nExternalId },
            { "?email", strEmail },
            { "?contact", strContact },
            { "?address", strAddress },
            { "?City", strCity },
            { "?State", strState },
            { "?Zip", strZip },
            { "?Zip4", strZip4 },
            { "?phone", strPhone },
            { "?fax", strFax },
            { "?disabled", bDisabled },
            { "?RecipientCellPhone", strCellPhone },
            { "?RecipientHomePhone", strHomePhone },
            { "?RecipientAltWorkPhone", strAltWkPhone },
            { "?Notes", strNotes },
          };

      Client.Execute( sz, parameters );

      Client.DataSetCaching.Update("Recipients");
      Client.CacheClient?.ClearCache("Recipients");
    }

    /// <summary>
    /// Uses the same mapping as UpdateVendor, with strName stored in RecipientOrganization and
    /// strRepresentative in RecipientName. It then updates or creates the linked order and return
    /// address rows from the fourteen Order and Return fields.
    /// </summary>
    public void UpdateManufacturer(
      Int32 nManufacturerId,
      string strName,
      Int32 nExternalId,
      string strEmail,
      string strRepresentative,
      string strAddress,
      string strCity,
      string strState,
      string strZip,
      string strZip4,
      string strPhone,
      string strFax,
      bool bDisabled,
      string strHomePhone,
      string strAltWkPhone,
      string strCellPhone,
      string strNotes,
      string strAddressOrder,
      string strCityOrder,
      string strStateOrder,
      string strZipOrder,
      string strZip4Order,
      string strPhoneOrder,
      string strFaxOrder,
      string strAddressReturn,
      string strCityReturn,
      string strStateReturn,
      string strZipReturn,
      string strZip4Return,
      string strPhoneReturn,
      string strFaxReturn )
    {
      string sz = "UPDATE Recipients SET RecipientOrganization=?name,\tExternalId=?externalid, RecipientEmail=?email, RecipientName=?representative, RecipientAddress=?address, City=?city, State=?state, Zip=?zip, Zip4=?zip4, RecipientPhone=?phone, RecipientFax=?fax, Disabled=?disabled, RecipientCellPhone=?RecipientCellPhone, RecipientHomePhone=?RecipientHomePhone, RecipientAltWorkPhone=?RecipientAltWorkPhone, Notes=?Notes WHERE RecipientID=?manufacturerid";

      var parameters = new Dictionary<string, Object>() {
            { "?manufacturerid", nManufacturerId },
            { "?name", strName },
            { "?externalid", nExternalId },
            { "?email", strEmail },
            { "?representative", strRepresentative },
            { "?address", strAddress },
            { "?City", strCity },
            { "?State", strState },
            { "?Zip", strZip },
            { "?Zip4", strZip4 },
            { "?phone", strPhone },
            { "?fax", strFax },
            { "?disabled", bDisabled },
            { "?RecipientCellPhone", strCellPhone },
            { "?RecipientHomePhone", strHomePhone },
            { "?RecipientAltWorkPhone", strAltWkPhone },
            { "?Notes", strNotes },
          };

      Client.Execute( sz, parameters );

      // This must follow the main UPDATE. The helper labels the linked rows from the RecipientName
      // it reads back, which is now strRepresentative. For example, "Sales Desk" produces "Sales
      // Desk - Order Address" and "Sales Desk - Return Address".
      this.updateRecipientsOrderAndReturn(
        nManufacturerId,
        strAddressOrder,
        strCityOrder,
        strStateOrder,
        strZipOrder,
        strZip4Order,
        strPhoneOrder,
        strFaxOrder,
        strAddressReturn,
        strCityReturn,
        strStateReturn,
        strZipReturn,
        strZip4Return,
        strPhoneReturn,
        strFaxReturn );

      Client.DataSetCaching.Update("Recipients");
      Client.CacheClient?.ClearCache("Recipients");
    }

    /// <summary>
    /// Writes the address subset of any Recipients row by id. updateRecipientsOrderAndReturn uses
    /// it for linked order and return rows. Email, organization, name parts, ExternalId and the
    /// flags are not touched.
    /// </summary>
    public void UpdateOrderReturn(
      Int32 nRecipientId,
      string strRecipientName,
      string strRecipientPhone,
      string strRecipientFax,
      string strRecipientAddress,
      bool bDisabled,
      string strCity,
      string strState,
      string strZip,
      string strZip4 )
    {
      string sz = "UPDATE recipients SET RecipientName = ?RecipientName, RecipientPhone = ?RecipientPhone, RecipientFax = ?RecipientFax, RecipientAddress = ?RecipientAddress, Disabled = ?Disabled, City = ?City, State = ?State, Zip = ?Zip, Zip4 = ?Zip4 WHERE RecipientId = ?RecipientId";

      var parameters = new Dictionary<string, Object>() {
            { "?RecipientId", nRecipientId },
            { "?RecipientName", strRecipientName },
            { "?RecipientPhone", strRecipientPhone },
            { "?RecipientFax", strRecipientFax },
            { "?RecipientAddress", strRecipientAddress },
            { "?Disabled", bDisabled },
            { "?City", strCity },
            { "?State", strState },
            { "?Zip", strZip },
            { "?Zip4", strZip4 },
          };

      Client.Execute( sz, parameters );

      Client.DataSetCaching.Update("Recipients");
      Client.CacheClient?.ClearCache("Recipients");
    }

    /// <summary>
    /// Stores the id of the linked order-address row on the parent row.
    /// updateRecipientsOrderAndReturn reads this column back to decide between updating and
    /// inserting.
    /// </summary>
    public void UpdateOrder(
      Int32 nRecipientId,
      Int32 nRecipientOrderId )
    {
      string sz = "UPDATE recipients SET RecipientOrderId = ?RecipientOrderId WHERE RecipientId = ?RecipientId";

      var parameters = new Dictionary<string, Object>() {
            { "?RecipientOrderId", nRecipientOrderId },
            { "?RecipientId", nRecipientId },
          };

      Client.Execute( sz, parameters );

      Client.DataSetCaching.Update("Recipients");
      Client.CacheClient?.ClearCache("Recipients");
    }

    /// <summary>
    /// The return-address counterpart of UpdateOrder, writing RecipientReturnId.
    /// </summary>
    public void UpdateReturn(
      Int32 nRecipientId,
      Int32 nRecipientReturnId )
    {
      string sz = "UPDATE recipients SET RecipientReturnId = ?RecipientReturnId WHERE RecipientId = ?RecipientId";

      var parameters = new Dictionary<string, Object>() {
            { "?RecipientReturnId", nRecipientReturnId },
            { "?RecipientId", nRecipientId },
          };

      Client.Execute( sz, parameters );

      Client.DataSetCaching.Update("Recipients");
      Client.CacheClient?.ClearCache("Recipients");
    }

    /// <summary>
    /// Flips Disabled in the database rather than setting a passed value, so two calls restore the
    /// original state. Under MySQL semantics, a NULL Disabled stays NULL because NOT NULL is NULL.
    /// </summary>
    public void UpdateDisabled( Int32 nRecipientId )
    {
      string sz = "UPDATE Recipients SET Disabled = Not Disabled WHERE RecipientId=?recipientid";

      var parameters = new Dictionary<string, Object>() { { "?recipientid", nRecipientId } };
      Client.Execute( sz, parameters );

      Client.DataSetCaching.Update("Recipients");
      Client.CacheClient?.ClearCache("Recipients");
    }

    /// <summary>
    /// Keeps one order-address row and one return-address row per parent. It reads the parent row
    /// to get its name and current link ids, updates a linked row in place when its id is positive,
    /// and otherwise inserts a new row and records its id on the parent. If no parent row is found,
    /// the name stays "", so labels become " - Order Address", and the later link updates match no
    /// row.
    /// </summary>
    private void updateRecipientsOrderAndReturn(
      Int32 RecipientId,
      string strAddressOrder,
      string strCityOrder,
      string strStateOrder,
      string strZipOrder,
      string strZip4Order,
      string strPhoneOrder,
      string strFaxOrder,
      string strAddressReturn,
      string strCityReturn,
      string strStateReturn,
      string strZipReturn,
      string strZip4Return,
      string strPhoneReturn,
      string strFaxReturn )
    {
      // These are the defaults when getById finds no row. An id of 0 means that no linked row
      // exists yet.
      string recipientName = "";
      Int32 orderId = 0, returnId = 0;

      DataRow row = this.getById( RecipientId );

      if (row != null)
      {
        recipientName = row["RecipientName"].ToString();
        // The row's link columns must hold numeric values for Convert.ToInt32. A stored 0 sends
        // control to the insert branch below.
        orderId = Convert.ToInt32(row["RecipientOrderId"]);
        returnId = Convert.ToInt32(row["RecipientReturnId"]);
      }

      // A positive id means the order row already exists and is overwritten. Zero or a negative
      // value leads to a new row.
      if (orderId > 0)
      {
        // The label is rebuilt from the parent's current name on each call, so renaming the parent
        // relabels the linked row. Disabled is forced to false.
        this.UpdateOrderReturn(
          orderId,
          recipientName + " - Order Address",
          strPhoneOrder,
          strFaxOrder,
          strAddressOrder,
          false,
          strCityOrder,
          strStateOrder,
          strZipOrder,
          strZip4Order );
      }
      else
      {
        // The new row carries only the address, phone and fax fields. Other text fields are "",
        // ExternalId is 0, and the contact type "" makes Insert skip UpdateContactType. The
        // returned id becomes orderId.
        orderId = this.Insert(
          recipientName + " - Order Address",
          "",
          strPhoneOrder,
          strFaxOrder,
          "",
          "",
          "",
          "",
          strAddressOrder,
          false,
          "",
          "",
          "",
          "",
          "",
          strCityOrder,
          strStateOrder,
          strZipOrder,
          strZip4Order,
          "",
          0,
          "" );

        // Without this link, the next call would read 0 again and insert a second order row.
        this.UpdateOrder( RecipientId, orderId );
      }

      // Same choice as for the order row, using RecipientReturnId.
      if (returnId > 0)
      {
        this.UpdateOrderReturn(
          returnId,
          recipientName + " - Return Address",
          strPhoneReturn,
          strFaxReturn,
          strAddressReturn,
          false,
          strCityReturn,
          strStateReturn,
          strZipReturn,
          strZip4Return );
      }
      else
      {
        // Built like the order-row insert, but from the Return fields and with the " - Return
        // Address" label.
        returnId = this.Insert(
          recipientName + " - Return Address",
          "",
          strPhoneReturn,
          strFaxReturn,
          "",
          "",
          "",
          "",
          strAddressReturn,
          false,
          "",
          "",
          "",
          "",
          "",
          strCityReturn,
          strStateReturn,
          strZipReturn,
          strZip4Return,
          "",
          0,
          "" );

        // Records the new return row on the parent so later calls update it instead of inserting
        // again.
        this.UpdateReturn( RecipientId, returnId );
      }
    }

    /// <summary>
    /// Fetches the whole row, because the helper needs RecipientName, RecipientOrderId and
    /// RecipientReturnId. The caller treats a null result as no matching row.
    /// </summary>
    private DataRow getById(Int32 nRecipientId)
    {
      string sz = "SELECT * FROM Recipients WHERE RecipientId = ?nRecipientId;";
      var parameters = new Dictionary<string, Object>() { { "?nRecipientId", nRecipientId } };

      return Client.GetDataRow( sz, parameters );
    }
  }       // end of class
}       // end of namespace
