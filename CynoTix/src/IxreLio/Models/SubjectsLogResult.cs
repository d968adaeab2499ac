/*
 * Extends ApiResult with a returned Subjectslog and an error code. Assigning ErrorType overwrites
 * Message with a fixed Italian text from TranslateErrorType, so a Message set before ErrorType is
 * lost and one set after is kept. A new instance leaves Message null until ErrorType is assigned.
 * Assigning NO_ERROR sets Message back to null.
 */
namespace IxreLio.Models
{
    public class SubjectsLogResult : ApiResult
    {
        private SubjectsLogResultErrorTypes _errorType;

        public Subjectslog Subjectslog { get; set; }

        public SubjectsLogResultErrorTypes ErrorType
        {
            get => _errorType;
            set
            {
                _errorType = value;
                // Message is derived at assignment time, so later changes to Message are not
                // undone by reading ErrorType.
                Message = TranslateErrorType();
            }
        }

        private string TranslateErrorType()
        {
            switch (ErrorType)
            {
                case SubjectsLogResultErrorTypes.NO_ERROR:
                    return null;

                case SubjectsLogResultErrorTypes.DNI_USED:
                    return "Codice fiscale già utilizzato.";

                case SubjectsLogResultErrorTypes.EMAIL_USED:
                    return "Indirizzo email già utilizzato.";

                case SubjectsLogResultErrorTypes.EMAIL_EMPTY:
                    return "Indirizzo email non valorizzato";

                case SubjectsLogResultErrorTypes.PASSWORD_EMPTY:
                    return "Password non valorizzata";

                case SubjectsLogResultErrorTypes.NOT_FOUND:
                    return "Nessun utente trovato con le credenziali inserite.";

                case SubjectsLogResultErrorTypes.EXCEPTION:
                    return "Errore generico.";

                // Any enum value not listed, as well as EXCEPTION, gets the same generic text.
                default:
                    return "Errore generico.";
            }
        }
    }
}
