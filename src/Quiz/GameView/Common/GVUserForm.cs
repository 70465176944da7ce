/*
 * Drives a login, account creation or account edit form chosen by m_formType. Property accessors
 * wrap the tk2d text inputs. ACT_Submit routes to the per-type handler, which runs a chain of
 * checks that stops at the first failure and raises FormError with a localization key. If every
 * check passes, it raises CreateAction, LoginAction or EditAction with the field values instead.
 * Visibility setters hide the password or email groups, and the email one also decides whether
 * edit validates the email. Whenever the language changes, the submit label's localization key is
 * reassigned for the form type.
 */
using System.Text.RegularExpressions;
using SOLLETRO;
using SOLLETRO.Utils;
using SOLLETRO.Localization;

namespace Quiz.GameView.Common
{
    /*
     * KEY qui gère la translation du panel
     */

public class GVUserForm : GameBehaviour
{
    // Clé du panel
    public const string KEY_LOGIN  = "form.login";
    public const string KEY_CREATE = "form.create";
    public const string KEY_EDIT   = "form.edit";

    /// <summary>
    /// Error values are localization keys handed to FormError, not display text.
    /// </summary>
    private const string ERROR_MATCH                   = "form.error.match";
    private const string ERROR_TOO_SHORT               = "form.error.tooshort";
    private const string ERROR_PASSWORD_TOO_SHORT      = "form.error.password.tooshort";
    private const string ERROR_TOO_LONG                = "form.error.toolong";
    private const string ERROR_EMPTY                   = "form.error.empty";
    private const string ERROR_INVALID_CHAR_BACKSLASH  = "form.error.invalidCharBackSlash";
    private const string ERROR_INVALID_CHAR_DOUBLEQUOTE= "form.error.invalidCharDoubleQuote";
    private const string ERROR_EMAIL                   = "form.error.invalidemail";
    public enum FormTypeEnum
    {
        LOGIN, CREATE, EDIT
    }
    
    // Form type variable
    public FormTypeEnum m_formType;

    // Event handling
    public event CreateActionHandler CreateAction;
    public event LoginActionHandler  LoginAction;
    public event EditActionHandler   EditAction;
    public event System.EventHandler EraseAction;
    public event FormErrorHandler    FormError;


    // TextFields
    private tk2dUITextInput    m_loginField;
    private tk2dUITextInput    m_passwordField;
    private tk2dUITextInput    m_passwordRepeatField;
    private tk2dUITextInput    m_emailField;

    private tk2dTextMesh       m_emailLabel, m_emailHelp;
    private tk2dTextMeshLocalized m_submitLabel;
    private tk2dTextMesh       m_passwordLabel, m_passwordIndications;
    private bool               m_emailShown;
    private OnLanguageChangedHandler m_onLanguageChanged;

    /// <summary>
    /// Setting a non-empty login also activates the field's input label; an empty value leaves the
    /// label as it is.
    /// </summary>
    public string Login
    {
        get { return m_loginField.Text; }
        set 
        {
            m_loginField.Text = value;
            if(!value.Equals(string.Empty)) m_loginField.inputLabel.gameObject.SetActive(true);
        }
    }
    public string Password
    {
        get { return m_passwordField.Text; }
        set { m_passwordField.Text = value; }
    }
    public string PasswordRepeat
    {
        get { return m_passwordRepeatField.Text; }
        set { m_passwordRepeatField.Text = value; }
    }
    public string Email
    {
        get 
        {
            return m_emailField.Text;
        }
        set
        {
            // A null email is ignored and leaves the field untouched. A non-empty one also
            // activates the input label.
            if(value != null)
            {        
                m_emailField.Text = value;
                if(!value.Equals(string.Empty)) m_emailField.inputLabel.gameObject.SetActive(true);
            }
        }
    }
    public string EmailEmpty
    {
        get
        {
            return m_emailField.emptyDisplayText;
        }
        set
        {
            // A non-null value replaces the placeholder text and commits its label so the mesh
            // shows it. A null value instead clears the typed email and leaves the placeholder
            // alone.
            if(value != null)
            {
                m_emailField.emptyDisplayText = value;
                m_emailField.emptyDisplayLabel.text = value;
                m_emailField.emptyDisplayLabel.Commit();
            }
            else
            {
                m_emailField.Text = string.Empty;
            }
        }
    }
    public bool IsPasswordFieldShown
    { 
        set
        {
            m_passwordField.gameObject.SetActive(value);
            m_passwordRepeatField.gameObject.SetActive(value);
            m_passwordLabel.gameObject.SetActive(value);
            m_passwordIndications.gameObject.SetActive(value);
        } 
    }
    public bool IsEmailFieldShown
    {
        set
        {
            // Besides toggling the email objects, this records m_emailShown, which OnEditAction
            // reads to decide whether to validate the email.
            m_emailShown = value;
            m_emailField.gameObject.SetActive(value);
            m_emailLabel.gameObject.SetActive(value);
            m_emailHelp.gameObject.SetActive(value);
        }
    }

    //////////////////// GAMEBEHAVIOUR ///////////////////////
    internal override void VAwake()
    {
        base.VAwake();

        // Email counts as shown until IsEmailFieldShown says otherwise.
        m_emailShown = true;
        // Kept in a field so OnDestroy can remove the same delegate instance; a newly written
        // lambda there would not match the subscription.
        m_onLanguageChanged = (language) =>
        {
            switch(m_formType)
            {
                case FormTypeEnum.CREATE:
                    m_submitLabel.LocalizedKey = KEY_CREATE;
                    break;
                case FormTypeEnum.EDIT:
                    m_submitLabel.LocalizedKey = KEY_EDIT;
                break;
                case FormTypeEnum.LOGIN:
                    m_submitLabel.LocalizedKey = KEY_LOGIN;
                    break;
            }
        };
        Localize.instance.OnLanguageChanged += m_onLanguageChanged;
    }

    internal void OnDestroy()
    {
        Localize.instance.OnLanguageChanged -= m_onLanguageChanged;
    }

    protected override void VGetReferences()
    {
        /*
         * Récupère les différentes composantes du panel
         */
        m_loginField          = GameObjectUtils.GetComponent<tk2dUITextInput>(this.transform.Find("Login").gameObject);
        m_emailField          = GameObjectUtils.GetComponent<tk2dUITextInput>(this.transform.Find("Email").gameObject);
        m_passwordField       = GameObjectUtils.GetComponent<tk2dUITextInput>(this.transform.Find("Password").gameObject);
        m_passwordRepeatField = GameObjectUtils.GetComponent<tk2dUITextInput>(this.transform.Find("Password confirmation").gameObject);

        m_submitLabel         = GameObjectUtils.GetComponent<tk2dTextMeshLocalized>(this.transform.Find("Button Submit container/Submit/Label").gameObject);
        // Lookups for the password and email labels sit in a try block, so a form lacking those
        // children still loads. The field whose lookup throws and those after it stay null.
        try
        {
            m_passwordLabel       = GameObjectUtils.GetComponent<tk2dTextMesh>(this.transform.Find("Password label").gameObject);
            m_passwordIndications = GameObjectUtils.GetComponent<tk2dTextMesh>(this.transform.Find("Password help").gameObject);


            m_emailLabel          = GameObjectUtils.GetComponent<tk2dTextMesh>(this.transform.Find("Email label").gameObject);
            m_emailHelp           = GameObjectUtils.GetComponent<tk2dTextMesh>(this.transform.Find("Email help").gameObject);
        }
        catch(System.Exception)
        {

        }
    }

    /// <summary>
    /// Only LOGIN changes the layout here, hiding the email and password confirmation inputs.
    /// </summary>
    internal override void VStart()
    {
        /*
         * On détermine le type du panel, trois existent :
         */
        switch(m_formType)
        {
            // - create
            case FormTypeEnum.CREATE:
                SetupCreate();
                break;

            // - edit
            case FormTypeEnum.EDIT:
                SetupEdit();
                break;

            // - login
            case FormTypeEnum.LOGIN:
                SetupLogin();
                break;
        }
    }

    public void Reset()
    {
        // Goes through the property setters, so these empty values never activate input labels.
        Login           = string.Empty;
        Password        = string.Empty;
        PasswordRepeat  = string.Empty;
        Email           = string.Empty;
    }

    private void SetupCreate()
    {

    }

    private void SetupEdit()
    {

    }

    private void SetupLogin()
    {
        m_emailField.gameObject.SetActive(false);
        m_passwordRepeatField.gameObject.SetActive(false);
    }

    private bool CheckLoginLength()
    {
        // An empty login passes, so edit accepts it; create and login reject it earlier through
        // CheckEmptyness. Otherwise the length must be 3 to 15 inclusive: "ab" fails as too short,
        // "abc" passes.
        if(Login.Equals(string.Empty)) return true;

        if(Login.Length > 15)
        {
            OnFormError(ERROR_TOO_LONG);
            return false;
        }

        if(Login.Length < 3)
        {
            OnFormError(ERROR_TOO_SHORT);
            return false;
        }

        return true;
    }

    private bool CheckPasswordLength()
    {
        // Minimum is 6 characters; no upper bound is checked.
        if(Password.Length < 6)
        {
            OnFormError(ERROR_PASSWORD_TOO_SHORT);
            return false;
        }

        return true;
    }

    private bool CheckPasswordMatch()
    {
        // The comparison is exact and case-sensitive, so "Secret1" and "secret1" differ. Two empty
        // strings match.
        if(!Password.Equals(PasswordRepeat))
        {
            OnFormError(ERROR_MATCH);
            return false;
        }

        return true;
    }

    private bool CheckInvalidChar()
    {
        // All four fields are scanned for backslashes first, then for double quotes, so input with
        // both reports only the backslash error. Hidden fields are scanned too.
        if(Login.Contains("\\") || Email.Contains("\\") || Password.Contains("\\") || PasswordRepeat.Contains("\\"))
        {
            OnFormError(ERROR_INVALID_CHAR_BACKSLASH);
            return false;
        }
        if(Login.Contains("\"") || Email.Contains("\"") || Password.Contains("\"") || PasswordRepeat.Contains("\""))
        {
            OnFormError(ERROR_INVALID_CHAR_DOUBLEQUOTE);
            return false;
        }

        return true;
    }

    private bool CheckEmptyness(bool editOrCreate)
    {
        // Login and password are always required. With editOrCreate true, email and the password
        // confirmation are required as well.
        if(Login.Equals(string.Empty) || (Email.Equals(string.Empty) && editOrCreate != false) || (Password.Equals(string.Empty) || (PasswordRepeat.Equals(string.Empty) && editOrCreate != false)))
        {
            OnFormError(ERROR_EMPTY);
            return false;
        }

        return true;
    }



    
    //////////////////// ACTIONS ///////////////////////
    private void ACT_Erase()
    {
        if(EraseAction != null) EraseAction(this, System.EventArgs.Empty);
    }

    private void ACT_Submit()
    {
        // Each handler validates the fields before raising its event.
        switch(m_formType)
        {
            case FormTypeEnum.CREATE:
                OnCreateAction();
                break;
            case FormTypeEnum.EDIT:
                OnEditAction();
                break;
            case FormTypeEnum.LOGIN:
                OnLoginAction();
                break;
        }
    }

    // Action appelée lorsque l'on crée un utilisateur
    // Cette fonction s'assure des valeurs des champs du panel
    // Si un champs pose un problème, un FormError est émis et l'exécution de la création est avortée
    private void OnCreateAction()
    {
        /*
         * Génération des erreurs
         */

        // - erreur si un champs est vide
        if(!CheckEmptyness(true)) return;

        // - erreur si un caractère interdit est utilisé
        if(!CheckInvalidChar()) return;

        // - taille du login invalide (trop long / trop court)
        if(!CheckLoginLength()) return;

        // taille du mot de passe invalide (trop court) 
        if(!CheckPasswordLength()) return;

        // Runs after the length check, so a short password is reported as too short even when the
        // two entries also differ.
        if(!CheckPasswordMatch()) return;

        // erreur email invalide                                                                  
        if(!CheckEmailValidity(Email)) { OnFormError(ERROR_EMAIL); return; }
        
        /*
         * Récupération des valeurs convenables
         */

        string login    = m_loginField.Text;
        string password = m_passwordField.Text;
        string email    = m_emailField.Text;

        // Raised with login, email, password in that order; nothing happens if no handler is
        // attached.
        if(CreateAction != null) CreateAction(login, email, password);
    }

    
    // Action appelée quand on tente de se connecter
    // Cette fonction s'assure des valeurs des champs du panel
    // Si un champs pose un problème, un FormError est émis et l'exécution de la connection est avortée
    private void OnLoginAction()
    {
        // - erreur si un champs est vide
        if(!CheckEmptyness(false)) return;

        // - erreur si un caractère invalide est utilisé
        if(!CheckInvalidChar()) return;


        /*
         * Récupération des valeurs convenables
         */

        string login    = m_loginField.Text;
        string password = m_passwordField.Text;
 
        // Login only checks that both fields are filled and free of backslashes and quotes;
        // lengths and email format are not checked on this path.
        if(LoginAction != null) LoginAction(login, password);
    }

    private void OnEditAction()
    {
        /*
         * Génération des erreurs
         */

        // - erreur si un caractère interdit est utilisé
        if(!CheckInvalidChar()) return;

        // - taille du login invalide (trop long / trop court)                                     Généré uniquement si le login est non vide
        if(!CheckLoginLength()) return;

        // taille du mot de passe invalide (trop court) 
        if(Password.Length > 0 && !CheckPasswordLength()) return;                                  // Généré uniquement si le password est non vide

        // Still runs when the password is empty, so a blank password with a filled confirmation is
        // rejected as a mismatch.
        if(!CheckPasswordMatch()) return;

        // erreur email invalide                                                                  
        if(m_emailShown && !CheckEmailValidity(Email)) { OnFormError(ERROR_EMAIL); return; }                              // Généré uniquement si le champ email est affiché
        
        /*
         * Récupération des valeurs convenables
         */

        string login    = m_loginField.Text;
        string password = m_passwordField.Text;
        string email    = m_emailField.Text;

        // Values go to EditAction even when empty.
        if(EditAction != null) EditAction(login, email, password);
    }

    // Definition : Lève un évébement d'erreur conteneant la problème responsable de l'interruption de l'action
    // INPUT  : Reason - Raison de l'interruption
    private void OnFormError(string errorKey)
    {
        // Only the key is passed; subscribers decide how to show it.
        if(FormError != null) FormError(errorKey);
    }

    public static bool CheckEmailValidity(string email)
    {
        return Regex.IsMatch(email, @"^([0-9a-zA-Z]([\+\-_\.][0-9a-zA-Z]+)*)+@(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]*\.)+[a-zA-Z0-9]{2,17})$");
    }

    public static bool SanitizeField(string value)
    {
        return true;
    }
}
}
