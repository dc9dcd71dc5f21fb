/*
 * Loads reference figures once into memory as sections of images and answers which figures belong
 * to a question or an image. Instance builds the singleton on first access by grouping one image
 * query by figure section. Per-question image ids are kept in a static cache filled lazily by
 * ForQuestionId. ResetMemoization clears the singleton and the cache together, so the next
 * Instance rebuilds both.
 */
using System.Linq;
using System.Text;
using SQLite;
using System;
using System.Collections.Generic;
using GroundSchool.Core.Utils;
using GroundSchool.Core.DataModels;

namespace GroundSchool.Core
{
    public class ReferenceImagesCollection
    {
        List<ReferenceImageSection> sections;
        /// <summary>
        /// Filled on first read of AllImages by flattening the sections in order, and never rebuilt
        /// afterwards.
        /// </summary>
        public List<Image> allImages;

        public List<ReferenceImageSection> Sections => sections;

        public List<Image> AllImages
        {
            get
            {
                if (allImages == null)
                {
                    allImages = new List<Image>();
                    foreach (var section in sections)
                        foreach (var image in section.Images)
                            allImages.Add(image);
                }

                return allImages;
            }
        }

        /// <summary>
        /// Maps question id to its image ids; questions with no images are stored with an empty
        /// list, so they are not queried again.
        /// </summary>
        static Dictionary<int, List<int>> questionImagesCache;

        static ReferenceImagesCollection instance;
        public static ReferenceImagesCollection Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ReferenceImagesCollection();
                    // The collection is built before Instance returns it, so callers never see
                    // empty sections from a successful build.
                    instance.BuildCollection();
                }

                return instance;
            }
        }

        public static void ResetMemoization()
        {
            instance = null;
            questionImagesCache = null;
        }

        private ReferenceImagesCollection()
        {
            sections = new List<ReferenceImageSection>();
            // Recreating the static cache here keeps it paired with the new instance after
            // ResetMemoization.
            questionImagesCache = new Dictionary<int, List<int>>();
        }

        /// <summary>
        /// The query orders rows by section and then SORTBY, and GroupBy keeps that first-seen
        /// order, so sections and their images come out sorted; section 0 is excluded.
        /// </summary>
        private void BuildCollection()
        {
            // Load all the sections and the images into memory
            foreach (var referenceImages in DSDatabase.RunQuery(
                "SELECT IMAGES.ID, IMAGES.FIGURESECTIONID, FIGURESECTIONS.FIGURESECTION" + Environment.NewLine +
                "FROM IMAGES" + Environment.NewLine +
                "JOIN FIGURESECTIONS ON IMAGES.FIGURESECTIONID = FIGURESECTIONS.FIGURESECTIONID" + Environment.NewLine +
                "WHERE IMAGES.FIGURESECTIONID <> 0 AND PICTYPE=3 ORDER BY IMAGES.FIGURESECTIONID, SORTBY"
            ).GroupBy(x => x["FigureSectionID"]))
            {
                var sectionId = 0;
                string sectionName = string.Empty;
                List<Image> images = new List<Image>();
                foreach (var row in referenceImages)
                {
                    // Takes the id and name from the first row of each group; every row in a group
                    // shares them.
                    if (string.IsNullOrEmpty(sectionName) || sectionId == 0)
                    {
                        sectionId = Convert.ToInt32(row["FigureSectionID"]);
                        sectionName = Convert.ToString(row["FigureSection"]);
                    }

                    // Looks up each image separately, one call per row.
                    var img = Image.GetById(Convert.ToInt32(row["ID"]));
                    images.Add(img);
                }
                var section = new ReferenceImageSection(sectionId, sectionName, images);
                sections.Add(section);
            }
        }

        public Image[] ForQuiz(Quiz quiz)
        {
            // A null quiz gives an empty array rather than a lookup.
            var images = new Image[0];
            if (quiz != null)
                images = ForQuestionId(quiz.Question.Id);
            return images;
        }

        public int[] GetImageIdsForQuiz(Quiz quiz)
        {
            return ForQuiz(quiz).Select(img => img.Id).ToArray();
        }

        public Image[] ForQuestionId(int questionId)
        {
            string imagesQuery = "SELECT IMAGEID FROM QUESTIONSREFIMAGES WHERE QUESTIONSREFIMAGES.QUESTIONID=?";

            List<int> imageIds = new List<int>();

            // A cache hit skips the database; on a miss the result, even an empty one, is stored
            // for the question.
            if (questionImagesCache.Keys.Contains(questionId))
            {
                imageIds = questionImagesCache[questionId];
            }
            else
            {
                foreach (var row in DSDatabase.RunQuery(imagesQuery, questionId))
                {
                    imageIds.Add(Convert.ToInt32(row["ImageID"]));
                }

                questionImagesCache[questionId] = imageIds;
            }

            return Image.GetList(imageIds.ToArray());
        }

        public string GetSectionNameForImageId(int imageId)
        {
            var sectionName = string.Empty;
            // Returns the name of the first section holding the image, or an empty string when no
            // section holds it.
            foreach (var section in sections)
            {
                var image = section.Images.Where(x => x.Id == imageId).FirstOrDefault();
                if (image != null)
                {
                    sectionName = section.Name;
                    break;
                }
            }

            return sectionName;
        }

        public bool HasImages(Quiz quiz)
        {
            return ForQuiz(quiz).Length > 0;
        }

        public string ToJson()
        {
            // Writes a JSON array by hand, with a comma before every item after the first.
            var sb = new StringBuilder();
            sb.Append("[");
            var first = true;
            foreach (var section in sections)
            {
                if (first) first = false;
                else sb.Append(",");
                sb.Append(section.ToJson());
            }
            sb.Append("]");

            return sb.ToString();
        }

    }

    public class ReferenceImageSection
    {
        int id; string name;
        List<Image> images;

        public int Id => id;
        public string Name => name;
        public List<Image> Images => images;

        public ReferenceImageSection(int id, string name, List<Image> images)
        {
            this.id = id;
            this.name = name;
            this.images = images;
        }

        /// <summary>
        /// The id is written unquoted and the name is escaped, e.g. id 7 gives
        /// {"id":7,"name":"…","images":[…]}; each image writes its own JSON.
        /// </summary>
        public string ToJson()
        {
            var sb = new StringBuilder();
            sb.Append("{");
            sb.AppendFormat("\"id\":{0},", id);
            sb.AppendFormat("\"name\":\"{0}\",", JavaScriptRoutines.JsonEscapeString(name));
            sb.Append("\"images\":[");
            var first = true;
            foreach (var image in images)
            {
                if (first) first = false;
                else sb.Append(",");
                sb.Append(image.ToJson());
            }
            sb.Append("]");
            sb.Append("}");

            return sb.ToString();
        }
    }
}
