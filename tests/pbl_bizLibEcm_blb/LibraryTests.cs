/*
 * Checks the document library and its meta schema: creating folders and documents, moving,
 * copying, duplicating and deleting them, and reading them back from XML. After each load the test
 * calls BuildTree with the schema, or with the entities and actions that the originals used, and
 * only then compares parents, groups and folders by identity. The first test also shows that
 * library edits reach the file without a further Save call, and that a save whose backup step
 * fails returns false and leaves the file in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using pbl_bizLibBpm_blb.classes.actions;
using pbl_bizLibEcm_blb.classes.documents;
using pbl_bizLibEcm_blb.classes.schema;
using raldelio.business.entities;
using raldelio.system.tracking;
using Xunit;

namespace Tests.pbl_bizLibEcm_blb
{
	public class LibraryTests
	{
		[Fact]
		public void DocumentLibraryEditsSavesAndLoads()
		{
			MetaSchema lSchema = new MetaSchema();
			// The group is created with the schema as its parent, so it is a top-level group; its
			// title "Invoices" later becomes the label of a folder made from it.
			MetaObjectGroup lGroup = lSchema.CreateMetaObjectGroup(lSchema);
			lGroup.Title.SetValue("Invoices");
			MetaObject lObject = lSchema.CreateMetaObject(lGroup);

			string lFilePath = Path.Combine(Path.GetTempPath(), "backend_tests", Guid.NewGuid().ToString("N"), "lib.dlb");
			DocumentLibrary lLibrary = new DocumentLibrary();
			// This first save ties the library to lFilePath. The edits below are found in that
			// file by the load further down without another Save call, so the editing methods
			// write the file themselves.
			Assert.True(lLibrary.Save(lFilePath));
			DocumentFolder lA = lLibrary.CreateDocumentFolder(lLibrary.Root, lGroup);
			// lB is made without a group and so is a plain folder, while lA takes its title label
			// from lGroup.
			DocumentFolder lB = lLibrary.CreateDocumentFolder(lLibrary.Root);
			Assert.Equal("Invoices", lA.GetTitleLabel());
			Document lTyped = lLibrary.CreateDocument(lA, lObject);
			Document lPlain = lLibrary.CreateDocument(lA);

			// A plain folder takes the plain document only; a folder cannot move into itself.
			Assert.False(lLibrary.MoveDocumentToDocumentFolder(lTyped, lA, lB));
			Assert.True(lLibrary.MoveDocumentToDocumentFolder(lPlain, lA, lB));
			// After one refused move and one accepted move, lA holds only the typed document, and
			// the moved document's Folder now points at lB.
			Assert.Equal(new[] { lTyped }, lA.Documents);
			Assert.Same(lB, lPlain.Folder);
			lLibrary.CopyDocumentToDocumentFolder(lPlain, lA);
			// The duplicate of lB is named "Copy_" plus lB's name, and its single document points
			// at the new folder rather than at lB.
			DocumentFolder lCopy = lLibrary.DuplicateFolder(lB);
			Assert.Equal("Copy_" + lB.Name, lCopy.Name);
			Assert.Same(lCopy, lCopy.Documents.Single().Folder);
			Assert.True(lLibrary.MoveFolder(lCopy, lB));
			// lCopy now sits inside lB, so moving lB under lCopy is refused.
			Assert.False(lLibrary.MoveFolder(lB, lCopy));
			Assert.True(lLibrary.DeleteDocument(lPlain));
			// Deleting lA, with its documents, leaves lB as the root's only subfolder.
			Assert.True(lLibrary.DeleteFolder(lA));
			Assert.Equal(new[] { lB }, lLibrary.Root.SubFolders);
			// lib_bkp.dlb next to the library file is the backup name; none is left over after the
			// edits wrote the file.
			Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(lFilePath), "lib_bkp.dlb")));

			TaskLog lTaskLog = new TaskLog();
			DocumentLibrary lLoaded = DocumentLibrary.Load(lFilePath, true, lTaskLog);
			Assert.False(lTaskLog.HasTaskErrorsOrExceptionsOrWarnings());
			// BuildTree has to run before the parent and folder links are compared by identity.
			lLoaded.Root.BuildTree(lLoaded, lSchema);
			DocumentFolder lLoadedCopy = lLoaded.GetFolderWithId(lCopy.Id);
			Assert.Same(lLoaded.GetFolderWithId(lB.Id), lLoadedCopy.Parent);
			Assert.Same(lLoadedCopy, lLoadedCopy.Documents.Single().Folder);
			// GetPath joins folder names from "Root" downward with backslashes and ends with one,
			// giving "Root\" plus lB's name plus "\".
			Assert.Equal("Root\\" + lB.Name + "\\", lLoaded.GetFolderWithId(lB.Id).GetPath());

			// A save whose backup cannot be made (a folder holds its name and a file of the library's) leaves the file as it was.
			Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(lFilePath), "lib_bkp.dlb"));
			File.WriteAllText(Path.Combine(Path.GetDirectoryName(lFilePath), "lib_bkp.dlb", "lib.dlb"), "");
			// The parameterless Save uses the path set by the first save.
			Assert.False(lLibrary.Save());
			Assert.True(File.Exists(lFilePath));
		}

		[Fact]
		public void MetaSchemaEditsAndRebuildsAfterLoad()
		{
			MetaSchema lSchema = new MetaSchema();
			MetaObjectGroup lG1 = lSchema.CreateMetaObjectGroup(lSchema);
			MetaObjectGroup lG2 = lSchema.CreateMetaObjectGroup(lSchema);
			// lSub lies inside lG2; it is used below to show that a group cannot move into its own
			// subgroup.
			MetaObjectGroup lSub = lSchema.CreateMetaObjectGroup(lG2);
			MetaObject lObject = lSchema.CreateMetaObject(lG1);
			BusinessEntity lEntity = new BusinessEntity();
			lEntity.Title.SetValue("Customer");
			BpmAction lAction = new BpmAction();
			// The object's title label, "Customer", comes from the business entity linked to it.
			lObject.UpdateBusinessEntity(lEntity);
			lObject.Actions.Add(lAction);
			Assert.Equal("Customer", lObject.GetTitleLabel());

			// Moving lObject sets its Group to lG2 and removes it from lG1's list.
			Assert.True(lSchema.MoveMetaObject(lObject, lG2));
			Assert.Same(lG2, lObject.Group);
			Assert.Empty(lG1.SubMetaObjects);
			Assert.False(lSchema.MoveMetaObject(lG2, lSub));
			// The duplicate of lG2 is named "Copy_" plus lG2's name and holds copies of both of
			// its children, lSub and the moved lObject.
			MetaObject lDuplicate = lSchema.DuplicateMetaObject(lG2);
			Assert.Equal("Copy_" + lG2.Name, lDuplicate.Name);
			Assert.Equal(2, ((MetaObjectGroup)lDuplicate).SubMetaObjects.Count);
			// Deleting the now-empty lG1 leaves lG2 and its duplicate at top level, which are the
			// two counted after loading.
			Assert.True(lSchema.DeleteMetaObject(lG1));

			// This round trip stays in memory through a plain XmlSerializer, with no file.
			XmlSerializer lSerializer = new XmlSerializer(typeof(MetaSchema));
			StringWriter lWriter = new StringWriter();
			lSerializer.Serialize(lWriter, lSchema);
			MetaSchema lLoaded = (MetaSchema)lSerializer.Deserialize(new StringReader(lWriter.ToString()));
			// BuildTree is given the very entity and action objects, so the loaded object links
			// back to them by identity.
			lLoaded.BuildTree(new List<BusinessEntity>() { lEntity }, new List<BpmAction>() { lAction });

			Assert.Equal(2, lLoaded.SubMetaObjects.Count);
			MetaObject lLoadedObject = lLoaded.GetMetaObjectWithId(lObject.Id);
			Assert.Same(lLoaded.GetMetaObjectWithId(lG2.Id), lLoadedObject.Group);
			Assert.Same(lEntity, lLoadedObject.BusinessEntity);
			Assert.Equal(new[] { lAction }, lLoadedObject.Actions);
			Assert.Equal(2, ((MetaObjectGroup)lLoaded.GetMetaObjectWithId(lDuplicate.Id)).SubMetaObjects.Count);
		}
	}
}
