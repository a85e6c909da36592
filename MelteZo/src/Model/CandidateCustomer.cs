/*
 * Holds a prospective customer's sign-up details, with change notification added by the
 * PropertyChanged attribute. The email-and-password constructor also creates empty lists for the
 * accepted and declined agreement ids.
 */
using System.Collections.ObjectModel;

using Newtonsoft.Json;

using PropertyChanged;

namespace MelteZo.Model;

[AddINotifyPropertyChangedInterface]
public class CandidateCustomer
{
	public string Id { get; set; }
	public string Email { get; set; }
	public string Password { get; set; }
	public string FirstName { get; set; }
	public string LastName { get; set; }
	public string SecurityCode { get; set; }
	public ObservableCollection<int> OptedInAgreementIds { get; set; }
	public ObservableCollection<int> OptedOutAgreementIds { get; set; }

	public CandidateCustomer() { }

	public CandidateCustomer(string email, string password) : this()
	{
		Email = email;
		Password = password;

		// Only this constructor creates the two lists; an object made with the parameterless
		// constructor keeps them null.
		OptedInAgreementIds = new ObservableCollection<int>();
		OptedOutAgreementIds = new ObservableCollection<int>();
	}
}
