using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Xunit;
using UIService = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace RemoteDesktopManager.Tests.Business
{
    public class RefactoringTests
    {
        [Fact]
        public void ExtractingTheCredentialEntryOfASessionAddsTheEntryAndLinksTheSessionToIt()
        {
            var session = new Connection { Name = "Server", ConnectionType = ConnectionType.RDPConfigured, Host = "srv01", Domain = "CORP", UserName = "admin", Password = "secret" };
            var ui = new UIServiceDouble("Server credentials");
            UIService.Register(ui.Service);
            try
            {
                var refactoring = new ExtractCredentialEntryRefactoring();

                Assert.True(refactoring.Execute(new[] { session }));

                var credentialEntry = Assert.Single(refactoring.AddedConnection);
                Assert.Equal(ConnectionType.CredentialEntry, credentialEntry.ConnectionType);
                Assert.Equal("Server credentials", credentialEntry.Name);
                Assert.Equal(new[] { "CORP", "admin", "secret" }, new[] { credentialEntry.Credentials.Domain, credentialEntry.Credentials.UserName, credentialEntry.Credentials.Password });
                Assert.Same(session, Assert.Single(refactoring.EditedConnection));
                Assert.Equal(credentialEntry.ID.ToString(), session.CredentialConnectionID);
                Assert.Equal(new[] { "", "", "" }, new[] { session.Domain, session.UserName, session.Password });
                Assert.Equal(new[] { MsgResources.CredentialEntryHasBeenCreatedSuccesfullyAndSessionHasBeenLinkedToIt }, ui.Messages);
            }
            finally
            {
                UIService.Register(null);
            }
        }

        [Fact]
        public void ASessionWithoutCredentialsGivesNoCredentialEntry()
        {
            var session = new Connection { Name = "Server", ConnectionType = ConnectionType.RDPConfigured, Host = "srv01" };
            UIService.Register(new UIServiceDouble("Server credentials").Service);
            try
            {
                var refactoring = new ExtractCredentialEntryRefactoring();

                Assert.False(refactoring.Execute(new[] { session }));
                Assert.Empty(refactoring.AddedConnection);
                Assert.Empty(refactoring.EditedConnection);
            }
            finally
            {
                UIService.Register(null);
            }
        }

        /// <summary>
        /// The user's answers to the refactoring's dialog: a new credential entry of the given name, linked to the selected session only.
        /// </summary>
        private class UIServiceDouble : RealProxy
        {
            private readonly string credentialEntryName;

            public UIServiceDouble(string credentialEntryName) : base(typeof(IUIService))
            {
                this.credentialEntryName = credentialEntryName;
            }

            public List<string> Messages { get; } = new List<string>();

            public IUIService Service => (IUIService)this.GetTransparentProxy();

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                object result = null;
                switch (call.MethodName)
                {
                    case nameof(IUIService.ShowRefactoringExtractCredentialEntry):
                        result = new ExtractCredentialResult { NewCredentialEntryName = this.credentialEntryName };
                        break;
                    case nameof(IUIService.ShowMessage):
                        this.Messages.Add((string)call.GetArg(0));
                        break;
                    default:
                        var returnType = ((MethodInfo)call.MethodBase).ReturnType;
                        result = returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
                        break;
                }

                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private class ExtractCredentialResult : IExtractCredentialResult
        {
            public bool ApplyToAllMatchingSession { get; set; }

            public bool CreateCredentialInSameGroup { get; set; }

            public string NewCredentialEntryName { get; set; }
        }
    }
}
