/*
 * Reads entries of a tree-shaped Library table and serializes them to JSON. Each row's ParentId
 * links it to its parent, and parent 0 marks the top level. Collection builds the view of one
 * level: for a null entry it lists the top-level rows with a fixed title and description,
 * otherwise it lists the entry's children under the entry's own name and description. LibraryType
 * classifies an entry from the extension of its trimmed Source, and ToJson emits that type as the
 * enum's integer.
 */
using System;
using CommonLibrary.Extensions;
using static GroundSchool.Core.Ralrevia.RalreviaHelper;
using System.IO;

namespace GroundSchool.Core.DataModels
{
    public class Library : CommonLibrary.IJsonSerializable
    {
        /// <summary>
        /// The column aliases match the property names, so the query helper can map each row onto a
        /// Library.
        /// </summary>
        private const string baseSqlQuery = "SELECT ID as Id, ParentID as ParentId, Name, Description, isSection as IsSection, Source FROM Library";

        public int Id { get; set; }
        public int ParentId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsSection { get; set; }
        public string Source { get; set; }

        /// <summary>
        /// Url is never null: a null Source becomes an empty string, and surrounding whitespace is
        /// removed before the value is used for the type check and the JSON "source" field.
        /// </summary>
        public string Url => Source?.Trim() ?? string.Empty;

        public Type LibraryType
        {
            get
            {
                // An entry with no source is treated as a folder, that is, a container for other
                // entries.
                if (string.IsNullOrEmpty(Url))
                {
                    return Type.Folder;
                }

                // Path.GetExtension keeps the leading dot, so it is trimmed off and the rest is
                // lower-cased. For example, a Source of "Guide.PDF " gives Url "Guide.PDF" and
                // extension "pdf", which maps to Pdf. A source without an extension, or with any
                // extension not listed below, is a Reference.
                var extension = Path.GetExtension(Url).Trim(new[] { '.' }).ToLowerInvariant();

                if (string.IsNullOrEmpty(extension))
                {
                    return Type.Reference;
                }

                switch (extension)
                {
                    case "pdf":
                        return Type.Pdf;
                    case "doc":
                    case "docx":
                        return Type.Doc;
                    default:
                        return Type.Reference;
                }
            }
        }

        public static Library GetById(int id)
        {
            return DSDatabase.RunSingleQuery<Library>(baseSqlQuery + " WHERE ID=?", new object[] { id });
        }

        public static Library[] GetFirstLevelList()
        {
            // Top-level entries are the rows whose ParentID is 0.
            return GetListForParentId(0);
        }

        public static Library[] GetListForParentId(int parentId)
        {
            // Results are ordered by the Ordinal column, so children appear in their stored order.
            return DSDatabase.RunQuery<Library>(baseSqlQuery + $" WHERE ParentID={parentId} ORDER BY Ordinal");
        }

        public static string GetFirstLevelTitle()
        {
            return "Library";
        }

        public static string GetTitleForId(int id)
        {
            // Returns an empty string when no row has the id.
            return GetById(id)?.Name ?? string.Empty;
        }

        public string ToJson()
        {
            var jb = new CommonLibrary.JsonBuilder();
            // The "type" value is the enum's position: 0 Folder, 1 Reference, 2 Pdf, 3 Doc.
            // Reordering the enum members would change this output.
            jb.WriteObject(jbr => jbr
                                  .WriteProperty("id", Id)
                                  .WriteProperty("parentId", ParentId)
                                  .WriteProperty("name", Name)
                                  .WriteProperty("description", Description)
                                  .WriteProperty("isSection", IsSection)
                                  .WriteProperty("source", Url)
                                  .WriteProperty("type", (int)LibraryType));

            return $"{jb}";
        }

        public static Collection GetCollection(Library entry)
        {
            return new Collection(entry);
        }

        public class Collection
        {
            public string Title { get; }

            public string Description { get; }

            public Library[] Items { get; }

            public Collection(Library entry)
            {
                if (entry == null)
                {
                    Items = GetFirstLevelList();
                    Title = GetFirstLevelTitle();
                    Description = TextConstants.FIRST_LEVEL_LIBRARY_DESCRIPTION;
                    return;
                }

                Items = GetListForParentId(entry.Id);
                Title = entry.Name;
                Description = entry.Description;
            }

            public string ToJson()
            {
                // Only the items are serialized; Title and Description are not part of this JSON.
                return Items.ToJson();
            }
        }

        public enum Type
        {
            Folder,
            Reference,
            Pdf,
            Doc
        }
    }
}
