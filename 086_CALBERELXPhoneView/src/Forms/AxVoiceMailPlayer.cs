/*
 * Hosts an ActiveX control, identified by the class ID passed to the base constructor, and drives
 * it through late-bound calls. When the host attaches the control's interfaces, the control object
 * is stored and OutOcxInterfaceAttached is raised. Each property and method passes a member name,
 * a binding kind and arguments to Invoke_Member, which calls the member by reflection and hands
 * any result to a callback. Before attachment, and whenever a call throws, nothing happens and the
 * getters return an empty string.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace CALBEREL.XPhone.View.Forms
{
    /// <summary>
    /// Control class and interface class for the VoiceMailPlayer ActiveX
    /// OCX of the Office Voice Player
    /// 
    /// The AxHost is required for transparent ActiveX wrappers. This generates a 
    /// C# style control for use in most cases
    /// 
    /// </summary>
    /// <seealso cref="AxHost" />
    public sealed class AxVoiceMailPlayer : AxHost
    {
        /// <summary>
        /// Stays null until AttachInterfaces runs; until then Invoke_Member returns without calling
        /// anything.
        /// </summary>
        private object m_voiceMailPlayer;

        public event Action OutOcxInterfaceAttached;

        public AxVoiceMailPlayer() : base("{FCD44380-859B-4BE0-9EE9-670426B5193E}")
        {
        }

        protected override void AttachInterfaces()
        {
            // The event is raised after the field is set, so handlers can call members right away.
            m_voiceMailPlayer = GetOcx();
            OutOcxInterfaceAttached?.Invoke();
        }



        /// <summary>
        /// Names passed to the late-bound calls; they name members of the hosted control, not of
        /// this class.
        /// </summary>
        private static class MemberNames
        {
            public const string FileName = "Filename";
            public const string Language = "Language";
            public const string Init = "init";
            public const string DeInit = "deinit";
            public const string Version = "Version";
        }

        public string FileName
        {
            // ReSharper disable once UnusedMember.Global
            get
            {
                // Starts empty, so a skipped or failed call, or a null result, yields an empty
                // string.
                var fileName = string.Empty;
                Invoke_Member<string>(
                    MemberNames.FileName,
                    BindingFlags.GetProperty,
                    a_x => fileName = a_x);

                if (string.IsNullOrEmpty(fileName))
                {
                    return string.Empty;
                }

                return fileName;
            }

            // The setter ignores any returned value by passing an empty callback.
            set => Invoke_Member<string>(
                MemberNames.FileName,
                BindingFlags.SetProperty,
                new object[] { value },
                a_x => { });
        }

        public string Language
        {
            // ReSharper disable once UnusedMember.Global
            get
            {
                var language = string.Empty;
                Invoke_Member<string>(MemberNames.Language,
                    BindingFlags.GetProperty,
                    a_x => language = a_x);
                return language ?? string.Empty;
            }

            // ReSharper disable once UnusedMember.Global
            set => Invoke_Member<object>(
                MemberNames.Language,
                BindingFlags.SetProperty,
                new object[] { value },
                a_x => { });
        }

        public void Init(string a_fileName, string a_version = "")
        {
            // The version is passed as a second argument only when it is given; a null or empty
            // version calls init with the file name alone.
            var args = string.IsNullOrEmpty(a_version)
               ? new object[] { a_fileName }
               : new object[] { a_fileName, a_version };

            Invoke_Member<object>(
               MemberNames.Init,
               BindingFlags.InvokeMethod,
               args,
               a_x => { }
               );
        }

        public string Version
        {
            // ReSharper disable once UnusedMember.Global
            get
            {
                String version = String.Empty;
                Invoke_Member<string>(MemberNames.Version,
                    BindingFlags.GetProperty,
                    a_x => version = a_x);
                return version ?? string.Empty;
            }

            // ReSharper disable once UnusedMember.Global
            set => Invoke_Member<object>(
                MemberNames.Version,
                BindingFlags.SetProperty,
                new object[] { value },
                a_x => { });
        }

        public void DeInit()
        {
            Invoke_Member<object>(
              MemberNames.DeInit,
              BindingFlags.InvokeMethod,
              a_x => { }
               );
        }

        private void Invoke_Member<T>(
           string a_member,
           BindingFlags a_memberType,

           Action<T> a_outRetVal)
        {
            // Forwards with an empty argument array, for getters and for methods that take no
            // arguments.
            Invoke_Member(a_member, a_memberType, new object[] { }, a_outRetVal);
        }

        private void Invoke_Member<T>(
         string a_member,
         BindingFlags a_memberType,
         object[] a_args,
         Action<T> a_outRetVal)
        {
            try
            {
                if (m_voiceMailPlayer == null)
                {
                    return;
                }

                // InvokeMember on the object's runtime type resolves the member by name at call
                // time, with the default binder and without a compiled interface.
                var result = m_voiceMailPlayer.GetType().InvokeMember(
                   a_member,
                   a_memberType,
                   null,
                   m_voiceMailPlayer,
                   a_args);

                // A null result becomes default(T), which is null for string. A result of another
                // type makes the cast throw, and the swallowed exception means the callback is not
                // run.
                a_outRetVal(result == null ? default(T) : (T)result);
            }
            catch (Exception)
            {
            }
        }
    }
}
