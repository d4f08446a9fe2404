/*
 * Keeps a pool of application domains keyed by friendly name, together with a record of which
 * owners hold each domain. Allocate finds or creates a domain, attaches assembly resolvers when a
 * setup is given, and records the owner. Deallocate removes that record and unloads the domain
 * once no owner is left. Resolvers attached to the current domain are kept by domain id so they
 * can be detached when that domain is unloaded. The static helpers find an assembly that is
 * already loaded before they load it from disk or by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using raldelio.system.resources;

namespace raldelio.system.assembly
{
    public class AppDomainPool
    {
        /// <summary>
        /// Domains created by Allocate, matched against ids by FriendlyName in lower case.
        /// </summary>
        private List<AppDomain> AppDomains = new List<AppDomain>();
        private List<ResourceAllocation> ResourceAllocations = new List<ResourceAllocation>();
        
        /// <summary>
        /// Maps a domain id to the handler that AssemblyResolver.Resolve attached to the current
        /// domain for that id. Deallocate uses it to detach the handler.
        /// </summary>
        private Hashtable AppDomainAssemblyResolvers = new Hashtable();
        
        public AppDomainPool()
        {
            AppDomains = new List<AppDomain>();
        }
        
        /// <summary>
        /// Case-insensitive lookup by friendly name that returns null when no pooled domain matches
        /// or the id is null.
        /// </summary>
        public AppDomain GetAppDomain ( string aAppDomainId )
        {
            if ( aAppDomainId == null )
                return null;
            
            return ( from iAppDomain in AppDomains
                     where iAppDomain.FriendlyName.ToLower () == aAppDomainId.ToLower ()
                     select iAppDomain ).FirstOrDefault ();
        }

        public AppDomain Allocate ( AppDomainSetup aAppDomainSetup,
                                    string aAppDomainId = null,
                                    string aOwnerId = null )
        {
            // An id is required because it is both the domain's friendly name and the allocation
            // key.
            if ( aAppDomainId == null )
                return null;
                
             AppDomain oAppDomain =
                ( from iAppDomain in AppDomains
                  where iAppDomain.FriendlyName.ToLower () == aAppDomainId.ToLower ()
                  select iAppDomain ).FirstOrDefault ();
            
            // A domain is created only when none with this name exists. Allocating an existing id
            // again reuses that domain and ignores the new setup.
            if ( oAppDomain == null )
            {
                AppDomains.Add ( oAppDomain = AppDomain.CreateDomain ( aAppDomainId, null, aAppDomainSetup ) );
                
                if ( aAppDomainSetup != null )
                {
                    if ( AppDomainAssemblyResolvers.ContainsKey ( aAppDomainId ) )
                        AppDomainAssemblyResolvers.Remove ( aAppDomainId );
                    
                    // Any old entry is removed first so Hashtable.Add does not throw on a
                    // duplicate key. The handler returned for the current domain is stored so it
                    // can be removed later.
                    AppDomainAssemblyResolvers.Add ( aAppDomainId, AssemblyResolver.Resolve ( AppDomain.CurrentDomain, aAppDomainSetup ) );
                    
                    // Add path directories to assembly resolve
                    AssemblyResolver.Resolve ( oAppDomain, aAppDomainSetup );
                }
            }
            
            // Removing the same id and owner pair first keeps at most one record per pair.
            // Repeated Allocate calls by one owner therefore need only one Deallocate. A null
            // owner is a pair of its own and matches only other null owners.
            ResourceAllocations.RemoveAll ( ( iResourceAllocation =>
                                         iResourceAllocation.AllocatedResourceId.ToLower () == aAppDomainId.ToLower () &&
                                         iResourceAllocation.OwnerId == aOwnerId ) );
            
            ResourceAllocations.Add ( new ResourceAllocation ( aAppDomainId, aOwnerId ) );
            
            return oAppDomain;
        }
        
        /// <summary>
        /// Returns false only for a null id. It returns true even when nothing was allocated or no
        /// domain was unloaded.
        /// </summary>
        public bool Deallocate ( string aAppDomainId,
                                 string aOwnerId = null )
        {
            if ( aAppDomainId == null )
                return false;
            
            ResourceAllocations.RemoveAll ( ( iResourceAllocation =>
                                              iResourceAllocation.AllocatedResourceId.ToLower () == aAppDomainId.ToLower () &&
                                              iResourceAllocation.OwnerId == aOwnerId ) );

            // The domain is torn down only when no owner holds the id any longer. While another
            // owner remains, it stays loaded.
            if ( !ResourceAllocations.Any ( iResourceAllocation => iResourceAllocation.AllocatedResourceId.ToLower () == aAppDomainId.ToLower () ) )
            {
                    AppDomain oAppDomain =
                            ( from iAppDomain in AppDomains
                              where iAppDomain.FriendlyName.ToLower () == aAppDomainId.ToLower ()
                              select iAppDomain ).FirstOrDefault ();

                    // The current domain is never unloaded, even if it appears in the pool.
                    if ( oAppDomain != null && oAppDomain != AppDomain.CurrentDomain )
                    {
                        // Remove assembly resolver for the app domains
                        ResolveEventHandler oAssemblyResolver = ( ResolveEventHandler ) AppDomainAssemblyResolvers[aAppDomainId];

                        if ( oAssemblyResolver != null )
                        {
                            // The resolver is detached from the current domain before unloading,
                            // so the current domain no longer probes the removed domain's paths.
                            AppDomain.CurrentDomain.AssemblyResolve -= oAssemblyResolver;
                            AppDomainAssemblyResolvers.Remove ( aAppDomainId );
                        }

                        AppDomains.Remove ( oAppDomain );
                        AppDomain.Unload ( oAppDomain );

                        GC.Collect ();
                    }
                }
            
            // Runs on every non-null call, whether or not a domain was unloaded.
            GC.WaitForPendingFinalizers ();

            GC.Collect ();

            return true;
        }

        /// <summary>
        /// Returns null when the domain is null, the path is empty, or the file does not exist.
        /// Otherwise it first looks for a non-dynamic assembly already in aAppDomain whose simple
        /// name equals the file name without extension. That assembly's CodeBase directory must
        /// also contain the file's directory, compared in lower case. For example,
        /// "C:\\plugins\\Foo.dll" matches a loaded "foo" whose codebase directory includes
        /// "c:\\plugins". If nothing matches, Assembly.LoadFrom loads the file into the domain
        /// running this code.
        /// </summary>
        public static Assembly LoadAssemblyFromFile ( AppDomain aAppDomain, string aFilePath )
        {
            Assembly oAssembly = null;
            
            if ( aAppDomain != null && !string.IsNullOrEmpty ( aFilePath ) )
                if ( File.Exists ( aFilePath ) )
                {
                    string oAssemblyName = Path.GetFileNameWithoutExtension ( aFilePath );

                    // Try to load from app domain assemblies
                    foreach ( Assembly iAssembly in aAppDomain.GetAssemblies () )
                    {
                        if ( !iAssembly.IsDynamic )
                        {
                            string iAssemblyPath = string.IsNullOrEmpty ( iAssembly.CodeBase ) ? "" : Path.GetDirectoryName ( iAssembly.CodeBase ).ToLower ();
                            string iFilePath = Path.GetDirectoryName ( aFilePath ).ToLower ();

                            if ( iAssemblyPath.Contains ( iFilePath ) &&
                                 iAssembly.GetName ().Name.ToLower () == oAssemblyName.ToLower () )
                                return iAssembly;
                        }
                    }

                    // Try to load from file path
                    if ( ( oAssembly = Assembly.LoadFrom ( aFilePath ) ) == null )
                        return null;
                }
            
            return oAssembly;
        }

        /// <summary>
        /// Returns the first assembly in aAppDomain whose simple name matches aAssemblyName in any
        /// case. If none matches, it calls Assembly.Load, which throws rather than returning null
        /// when the assembly cannot be found. Null is returned for a null domain or an empty name.
        /// </summary>
        public static Assembly LoadAssembly ( AppDomain   aAppDomain,
                                              string   aAssemblyName  )
        {
            Assembly oAssembly = null;
            
            // First try to get by assemblyName from loaded assemblies
            if ( aAppDomain != null && !string.IsNullOrEmpty ( aAssemblyName ) )
            {
                if ( ( oAssembly = aAppDomain.GetAssemblies ().FirstOrDefault ( iAssembly => iAssembly.GetName ().Name.ToLower () == aAssemblyName.ToLower () ) ) == null )
                    if ( ( oAssembly = Assembly.Load ( aAssemblyName ) ) == null )
                        return null;
            }
            
            return oAssembly;
        }
    }
}
