/*
 * Attaches AssemblyResolve handlers that look for a missing assembly as a .dll under a setup's
 * PrivateBinPath, then its ApplicationBase. Because the class derives from MarshalByRefObject,
 * Resolve creates an instance inside the target domain and the handler is wired up there through
 * that instance. Only for the current domain is the handler returned, so the caller can detach it
 * later.
 */
using System;
using System.IO;
using System.Reflection;

namespace raldelio.system.assembly
{
    [System.Serializable]
    public class AssemblyResolver : MarshalByRefObject
    {
        #region Public Methods

        /// <summary>
        /// Returning null gives the remoting proxy an infinite lease, so the instance in another
        /// domain is not collected while that domain still relies on it.
        /// </summary>
        public override Object InitializeLifetimeService ()
        {
            return null;
        }

        /// <summary>
        /// Creates a resolver instance in aAppDomain from this assembly's file. For the current
        /// domain it registers the handler and returns it. For any other domain it registers the
        /// handler there through the proxy and returns null. A null domain, or a null setup inside
        /// the private methods, registers nothing.
        /// </summary>
        public static ResolveEventHandler Resolve ( AppDomain        aAppDomain,
                                                    AppDomainSetup   aAppDomainSetup )
        {
            if ( aAppDomain != null )
            {
                AssemblyResolver oAssemblyResolver = aAppDomain.CreateInstanceFromAndUnwrap ( Assembly.GetExecutingAssembly ().Location, typeof ( AssemblyResolver ).FullName ) as AssemblyResolver;
                
                if ( aAppDomain == AppDomain.CurrentDomain )
                    return oAssemblyResolver.ResolveAssembly ( aAppDomain, aAppDomainSetup );
                
                oAssemblyResolver.ResolveAssemblyNoHandler ( aAppDomain, aAppDomainSetup );
            }

            return null;
        }

        #endregion

        #region Private Methods

        private ResolveEventHandler ResolveAssembly ( AppDomain       aAppDomain,
                                                      AppDomainSetup  aAppDomainSetup )
        {
            if ( aAppDomain != null &&
                 aAppDomainSetup != null )
            {
                ResolveEventHandler oAssemblyResolverEventHandler = CreateResolveEventHandler ( aAppDomainSetup );
                
                aAppDomain.AssemblyResolve += oAssemblyResolverEventHandler;
                
                return oAssemblyResolverEventHandler;
            }
            
            return null;
        }

        private void ResolveAssemblyNoHandler ( AppDomain        aAppDomain,
                                                AppDomainSetup   aAppDomainSetup )
        {
            if ( aAppDomain != null &&
                 aAppDomainSetup != null )
            {
                var oAssemblyResolverEventHandler = CreateResolveEventHandler ( aAppDomainSetup );
                
                aAppDomain.AssemblyResolve += oAssemblyResolverEventHandler;
            }
        }
        
        private ResolveEventHandler CreateResolveEventHandler ( AppDomainSetup aAppDomainSetup )
        {
            var oEventHandler = new ResolveEventHandler ( ( sender, args ) =>
            {
                Assembly oAssembly = null;
                string   oAssemblyLocation;

                string oPartialName  = new AssemblyName ( args.Name ).Name;

                // Avoid resolving resources assemblies
                if ((oPartialName.EndsWith(".resources")) | (oPartialName.EndsWith(".XmlSerializers"))) return null;

                    try
                    {
                        oAssemblyLocation =  aAppDomainSetup.PrivateBinPath + oPartialName + ".dll";

                        // AppDomain.CurrentDomain here is the domain in which the handler runs, so
                        // the assembly is loaded where it was requested.
                        if ( string.IsNullOrEmpty ( aAppDomainSetup.PrivateBinPath ) == false && File.Exists ( oAssemblyLocation ) )
                            oAssembly = AppDomainPool.LoadAssemblyFromFile ( AppDomain.CurrentDomain, oAssemblyLocation );
                        else
                        {
                            oAssemblyLocation =  aAppDomainSetup.ApplicationBase + oPartialName + ".dll";

                            if ( string.IsNullOrEmpty ( aAppDomainSetup.ApplicationBase ) == false && File.Exists ( oAssemblyLocation ) )
                                oAssembly = AppDomainPool.LoadAssemblyFromFile ( AppDomain.CurrentDomain, oAssemblyLocation );
                        }    
                    }
                    catch ( Exception oException )
                    {
                        // Any load failure is swallowed, and the handler returns null, letting
                        // normal resolution fail as usual.
                        oException.ToString ();
                    }

                return oAssembly;
            } );
            
            return oEventHandler;
        }
        
        #endregion 
    }
}
