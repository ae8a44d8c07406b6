/*
 * Loads each mesh file at most once. FromS3DMeshFile looks the filename up in a hashtable and
 * returns the stored S3DMesh, or parses the file and stores the new mesh.
 */
using System.Collections;




namespace ScreenLib
{
   public class MeshManager  {

      protected ScreenManager SM;
      public Hashtable meshTable = new Hashtable();

      public MeshManager(ScreenManager sm)
      {
         SM = sm;
      }

      private S3DMesh ReserveSpace(string filename)
      {
         //checking whether mesh file has already been put into memory
         S3DMesh cached = (S3DMesh)meshTable[filename];
         // Keys are exact strings, so two spellings of the same path load the file twice.
         if(cached == null)
         {
            S3DMesh newmesh = new S3DMesh(SM, filename);
            meshTable[filename] = newmesh;
            return newmesh;
         }

         return cached;

      }

      public S3DMesh FromS3DMeshFile(string filename)
      {
         return ReserveSpace(filename);
      }
   }
}
