/*
 * Runs the account form's checks by building a scene by hand, typing into its four fields and
 * broadcasting a submit, then reading what the form raised. NewForm builds the scene, wires every
 * form event into two shared lists and steps one frame so the form is woken. Submit must come
 * after NewForm, because it writes into the inputs NewForm stored in m_fields. Both lists live for
 * one test, since xUnit makes a new instance for each test case, so each test reads only its own
 * submits in the order they happened.
 */
using System.Collections.Generic;

using UnityEngine;
using Xunit;

using SOLLETRO;
using SOLLETRO.Localization;
using Quiz.GameView.Common;

namespace Quiz.Tests
{
    /// <summary>
    /// The account form's checks (GVUserForm), on plain GameObjects shaped as its VGetReferences
    /// reads them: what reaches the logic's SaveAccount and Login, and the error key of a refused
    /// form.
    /// </summary>
    public class ViewRulesTests
    {
        /// <summary>
        /// Error keys raised by FormError, in order. One refused submit adds exactly one key.
        /// </summary>
        private readonly List<string> m_errors = new List<string>();
        /// <summary>
        /// One array per accepted submit, starting with its kind ("create", "edit" or "login") and
        /// then the values the form passed on.
        /// </summary>
        private readonly List<string[]> m_submitted = new List<string[]>();
        private readonly Dictionary<string, tk2dUITextInput> m_fields = new Dictionary<string, tk2dUITextInput>();

        /// <summary>
        /// Builds a fresh scene with a GameManager and Localize on its root, and a form of the
        /// given type with all the children it looks up. It returns only after one frame has run.
        /// </summary>
        private GVUserForm NewForm(GVUserForm.FormTypeEnum type)
        {
            EngineLoop.Reset();
            GameObject root = new GameObject("Scene");
            root.AddComponent<GameManager>();
            root.AddComponent<Localize>();

            GameObject formObject = new GameObject("Form");
            foreach (string name in new[] { "Login", "Email", "Password", "Password confirmation" })
            {
                GameObject field = Child(formObject, name);
                // Keeps each input under its field name, so Submit can type into it later.
                m_fields[name] = field.AddComponent<tk2dUITextInput>();
                m_fields[name].inputLabel = Child(field, "Label").AddComponent<tk2dTextMesh>();
                // Every field starts empty, so a field a test never types into is read as "".
                m_fields[name].Text = string.Empty;
            }
            foreach (string name in new[] { "Password label", "Password help", "Email label", "Email help" })
            {
                Child(formObject, name).AddComponent<tk2dTextMesh>();
            }
            // The submit button's label sits three levels deep: container, then Submit, then
            // Label.
            GameObject label = Child(Child(Child(formObject, "Button Submit container"), "Submit"), "Label");
            label.AddComponent<tk2dTextMesh>();
            label.AddComponent<tk2dTextMeshLocalized>();

            GVUserForm form = formObject.AddComponent<GVUserForm>();
            form.m_formType = type;
            // Handlers are attached before the first frame, so nothing the form raises can be
            // missed.
            form.FormError += key => m_errors.Add(key);
            form.CreateAction += (login, email, password) => m_submitted.Add(new[] { "create", login, email, password });
            form.EditAction += (login, email, password) => m_submitted.Add(new[] { "edit", login, email, password });
            form.LoginAction += (login, password) => m_submitted.Add(new[] { "login", login, password });
            // The first frame lets the GameManager wake the form, which reads its references then.
            EngineLoop.Step(0.05f);
            return form;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child;
        }

        /// <summary>
        /// Fills all four fields even for a login form, which then ignores email and confirmation.
        /// Then it sends the same "ACT_Submit" message that a press of the submit button would
        /// send.
        /// </summary>
        private void Submit(string login, string email, string password, string passwordRepeat)
        {
            m_fields["Login"].Text = login;
            m_fields["Email"].Text = email;
            m_fields["Password"].Text = password;
            m_fields["Password confirmation"].Text = passwordRepeat;
            EngineLoop.Broadcast("ACT_Submit");
        }

        /// <summary>
        /// Each row breaks one rule. Expecting exactly one key shows the checks stop at the first
        /// failure. "bo\\b" is the four characters b, o, backslash, b, so it passes the length
        /// check and fails only on the backslash. The 16-character login is one over the limit.
        /// "secre" is one short of six. "Secret1" differs from "secret1" only in case, so the match
        /// check is case-sensitive. "a@example" has an @ and is still refused as an email.
        /// </summary>
        [Theory]
        [InlineData("", "a@example.com", "secret1", "secret1", "form.error.empty")]
        [InlineData("bo\\b", "a@example.com", "secret1", "secret1", "form.error.invalidCharBackSlash")]
        [InlineData("bob", "a@example.com", "sec\"ret", "sec\"ret", "form.error.invalidCharDoubleQuote")]
        [InlineData("bo", "a@example.com", "secret1", "secret1", "form.error.tooshort")]
        [InlineData("bobbobbobbobbobb", "a@example.com", "secret1", "secret1", "form.error.toolong")]
        [InlineData("bob", "a@example.com", "secre", "secre", "form.error.password.tooshort")]
        [InlineData("bob", "a@example.com", "secret1", "Secret1", "form.error.match")]
        [InlineData("bob", "a@example", "secret1", "secret1", "form.error.invalidemail")]
        public void ACreateFormRefusesWithTheFirstFailedCheckAndSendsNothing(string login, string email, string password, string repeat, string error)
        {
            NewForm(GVUserForm.FormTypeEnum.CREATE);
            Submit(login, email, password, repeat);

            Assert.Equal(new[] { error }, m_errors);
            Assert.Empty(m_submitted);
        }

        [Fact]
        public void ACreateFormSendsTheFieldsAsTypedWithLoginOf3To15AndPasswordOf6()
        {
            NewForm(GVUserForm.FormTypeEnum.CREATE);
            // Both submits sit exactly on the limits: a 3-character login with a 6-character
            // password, and a 15-character login. The plus sign and subdomains in the email must
            // pass unchanged.
            Submit("bob", "bob.b+quiz@mail.example.com", "secret", "secret");
            Submit("bobbobbobbobbob", "b@ex.io", "secret1", "secret1");

            Assert.Empty(m_errors);
            Assert.Equal(new[] { "create", "bob", "bob.b+quiz@mail.example.com", "secret" }, m_submitted[0]);
            Assert.Equal(new[] { "create", "bobbobbobbobbob", "b@ex.io", "secret1" }, m_submitted[1]);
        }

        [Fact]
        public void ALoginFormNeedsOnlyLoginAndPasswordAndChecksNoLength()
        {
            NewForm(GVUserForm.FormTypeEnum.LOGIN);
            // The empty password is refused as empty. "b" with "x" is then accepted, so a login
            // form does no length check at all.
            Submit("bob", "", "", "");
            Submit("b", "", "x", "");

            Assert.Equal(new[] { "form.error.empty" }, m_errors);
            Assert.Equal(new[] { new[] { "login", "b", "x" } }, m_submitted);
        }

        [Fact]
        public void AnEditFormAcceptsEmptyLoginAndPasswordsButChecksThemWhenGiven()
        {
            NewForm(GVUserForm.FormTypeEnum.EDIT);
            // Only this submit gets through: an empty login and empty passwords mean "unchanged".
            // A login of "bo" and a 5-character password are still checked, and so is the email.
            Submit("", "a@example.com", "", "");
            Submit("bo", "a@example.com", "", "");
            Submit("bob", "a@example.com", "short", "short");
            Submit("bob", "not-an-email", "", "");

            Assert.Equal(new[] { "form.error.tooshort", "form.error.password.tooshort", "form.error.invalidemail" }, m_errors);
            Assert.Equal(new[] { new[] { "edit", "", "a@example.com", "" } }, m_submitted);
        }

        [Fact]
        public void AnEditFormWithTheEmailHiddenDoesNotCheckIt()
        {
            GVUserForm form = NewForm(GVUserForm.FormTypeEnum.EDIT);
            // Set after the first frame, on a form that is already awake. The empty email is then
            // neither checked nor refused.
            form.IsEmailFieldShown = false;

            Submit("bob", "", "", "");

            Assert.Empty(m_errors);
            Assert.Equal(new[] { new[] { "edit", "bob", "", "" } }, m_submitted);
        }
    }
}
