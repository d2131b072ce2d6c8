/*
 * A contact's details as read-only strings: name, residence province, two address lines, city,
 * province, postal code, country, three phones, fax, email, notes and language preference.
 */
namespace BRINEMEX.Infrastructure.Interfaces {

    public interface IContactData {
        string Name { get; }
        string ProvinceOfResidence { get; }
        string Address1 { get; }
        string Address2 { get; }
        string City { get; }
        string Province { get; }
        string PostalCode { get; }
        string Country { get; }
        string Phone1 { get; }
        string Phone2 { get; }
        string Phone3 { get; }
        string FaxNumber { get; }
        string Email { get; }
        string Notes { get; }
        string LanguagePreference { get; }
    }
}
